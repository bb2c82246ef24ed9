/*
 * Holds the editable rows of a predecessor grid as Predecessor objects: one per existing
 * predecessor relation of the task, followed by three blank rows. Each row keeps its dataset and a
 * shared change callback that every edit method calls. The callback appends three more blank rows
 * when no empty row is left, then detaches and reattaches the adapter so every row is bound again.
 * GetSaveString joins the text forms of the non-empty rows with commas, and the validator built
 * from the task supplies the tasks a row may reference. RecyclerView must be set before any row is
 * edited, because the callback dereferences it unchecked.
 */
using AndroidX.RecyclerView.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.Grid.BaseGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProjectViewer_android.Classes.Grid.PredecessorsGrid
{
    internal class PredecessorsGridDataset : BaseDataset
    {
        private RecyclerView.Adapter? adapter;
        private RecyclerView? recyclerView;

        public override RecyclerView.Adapter? Adapter { get => adapter; set => adapter = value; }
        public override RecyclerView? RecyclerView { get => recyclerView; set => recyclerView = value; }

        /// <summary>
        /// Counts blank rows as well as filled ones, so the grid always shows the trailing empty
        /// rows.
        /// </summary>
        public override int ItemCount => Predecessors.Count;

        public readonly PredecessorsValidator PredecessorsValidator;

        private readonly Action dataChanged;

        public PredecessorsGridDataset(ValdeTra.Mpp.Task task)
        {
            Predecessors = new List<Predecessor>();
            PredecessorsValidator = new PredecessorsValidator(task);
            // The lambda reads the dataChanged field only when it runs, after this assignment has
            // finished, so rows created inside it get the same callback.
            dataChanged = () =>
            {
                int emptyCounter = 0;
                foreach (Predecessor predecessor in Predecessors)
                {
                    if (predecessor.Empty())
                    {
                        emptyCounter++;
                    }
                }

                // Example: with rows [A, blank] the counter is 1 and nothing is added; once the
                // user fills that blank row the counter is 0 and three new blank rows are
                // appended, so there is always somewhere to type a new predecessor.
                if (emptyCounter == 0)
                {
                    AddPredecessor(new Predecessor(this, dataChanged));
                    AddPredecessor(new Predecessor(this, dataChanged));
                    AddPredecessor(new Predecessor(this, dataChanged));
                }

                // Setting the adapter to null and back makes the RecyclerView drop its views and
                // bind every row again, so all visible rows reflect the changed data.
                RecyclerView!.SetAdapter(null);
                RecyclerView.SetAdapter(Adapter);
            };

            // Type is built as the long form followed by the short form in parentheses, the same
            // shape ToString maps back to a two-letter code.
            foreach (ValdeTra.Mpp.MPPRelation predecessorRelation in task.Predecessors)
            {
                Predecessor predecessor = new Predecessor(this, dataChanged)
                {
                    Id = predecessorRelation.RelTask.VisibleID.ToString(),
                    Name = predecessorRelation.RelTask.Name,
                    Type = $"{predecessorRelation.LongTypeString} ({predecessorRelation.TypeString})",
                    Lag = predecessorRelation.Duration.ToString(),
                };
                AddPredecessor(predecessor);
            }
            // Three blank rows follow the existing predecessors so the user has free rows to fill
            // in.
            AddPredecessor(new Predecessor(this, dataChanged));
            AddPredecessor(new Predecessor(this, dataChanged));
            AddPredecessor(new Predecessor(this, dataChanged));
        }

        /// <summary>
        /// Row order in this list is the grid position order used by GetItem and by the insert
        /// notifications.
        /// </summary>
        public readonly List<Predecessor> Predecessors;
        public void AddPredecessor(Predecessor predecessor)
        {
            Predecessors.Add(predecessor);

            // Notifies the index of the new last row; during construction Adapter is still null,
            // so nothing is notified.
            Adapter?.NotifyItemInserted(Predecessors.Count - 1);
        }

        public void RemovePredecessor(Predecessor predecessor)
        {

        }

        public override object GetItem(int position)
        {
            return Predecessors[position];
        }

        /// <summary>
        /// Example: a row with Id "3", Type "Finish-to-Start (FS)" and empty Lag gives "3", and a
        /// row with Id "5", Type "Start-to-Start (SS)" and Lag "2d" gives "5SS+2d", so the result
        /// is "3,5SS+2d". A non-empty row whose type is "(None)" adds an empty entry between the
        /// commas.
        /// </summary>
        public override string GetSaveString()
        {
            List<string> predecessorSaveStrings = new List<string>();
            foreach (Predecessor predecessor in Predecessors)
            {
                if (predecessor.Empty()) continue;

                predecessorSaveStrings.Add(predecessor.ToString());
            }

            return string.Join(",", predecessorSaveStrings);
        }

        /// <summary>
        /// One grid row; the four fields hold the text shown in the cells, and each update method
        /// ends by calling the shared change callback.
        /// </summary>
        public class Predecessor
        {
            public readonly PredecessorsGridDataset Dataset;
            private readonly Action onDataChanged;

            public string Id = "";
            public string Name = "";
            public string Type = "";
            public string Lag = "";

            public Predecessor(PredecessorsGridDataset dataset, Action onDataChanged)
            {
                this.Dataset = dataset;
                this.onDataChanged = onDataChanged;
            }

            public void Clear()
            {
                Id = "";
                Name = "";
                Type = "";
                Lag = "";

                DataChanged();
            }

            /// <summary>
            /// An empty ID clears the whole row. Otherwise an ID the validator rejects throws
            /// ArgumentException before any field changes, and a valid ID takes its name from the
            /// matching available task and gets default type and lag if they are blank.
            /// </summary>
            public void UpdateId(string id)
            {
                if (id.Equals(""))
                {
                    Id = "";
                    Name = "";
                    Type = "";
                    Lag = "";

                    DataChanged();
                    return;
                }

                if (!Dataset.PredecessorsValidator.IsIdValid(id))
                {
                    throw new ArgumentException("Invalid ID!");
                }

                Id = id;
                // IsIdValid has just confirmed that the ID parses and belongs to an available
                // task, so First finds a match.
                Name = Dataset.PredecessorsValidator.AvailableTasks.First(task => task.ID == Convert.ToInt32(id)).Name;

                SetValuesForTypeAndLagIfNeeded();

                DataChanged();
            }

            /// <summary>
            /// Matching ignores case: typing "design" matches a task named "Design", and Name takes
            /// the task's own spelling. When several tasks share a name, Find returns the first one
            /// and its ID is used. When none matches, a localized ArgumentException is thrown and
            /// the row is left unchanged.
            /// </summary>
            public void UpdateName(string name)
            {
                var taskNames = Dataset.PredecessorsValidator.AvailableTasks.Cast<ValdeTra.Mpp.Task>().Select((t) => t.Name.ToLower()).ToArray();
                ValdeTra.Mpp.Task? lookForTask = Dataset.PredecessorsValidator.AvailableTasks.Find(task =>
                    task.Name.ToLower() == name.ToLower() && // Matches the name
                    taskNames.Contains(name.ToLower())       // but it isn't typed
                );

                if (lookForTask is null)
                {
                    throw new ArgumentException(AppActivity.Internationalize("kException_TaskFieldName"));
                }

                Id = lookForTask.ID.ToString();
                Name = lookForTask.Name;

                SetValuesForTypeAndLagIfNeeded();

                DataChanged();


            }

            /// <summary>
            /// Stores the text exactly as given; this method does no checking.
            /// </summary>
            public void UpdateLag(string v)
            {
                this.Lag = v;

                DataChanged();
            }

            /// <summary>
            /// Fills only blank fields: an empty type becomes "Finish-to-Start (FS)", and an empty
            /// lag becomes zero followed by the localized day-unit word for the file's settings.
            /// Values the user already set are kept.
            /// </summary>
            private void SetValuesForTypeAndLagIfNeeded()
            {
                if (Type.Equals(""))
                {
                    Type = "Finish-to-Start (FS)";
                }
                if (Lag.Equals(""))
                {
                    Lag = "0 " + AppActivity.Internationalize("kDate_" + AppActivity.MPPFile.Options.Edit.TimeUnits_Days.ToString() + "_Days");
                }
            }

            public void DataChanged()
            {
                onDataChanged.Invoke();
            }

            public bool Empty()
            {
                // Example: Id "12" with an empty Name counts as empty, and so does Id "abc" with
                // any Name; empty rows are skipped when saving and drive the blank-row top-up.
                if (Id.Length == 0 || !int.TryParse(Id, out _)) return true;
                if (Name.Length == 0 || string.IsNullOrWhiteSpace(Name)) return true;
                return false;
            }

            public override string ToString()
            {
                // A "(None)" type, in any case, yields an empty string whatever the other fields
                // hold.
                if (Type.ToLower().Equals("(none)")) return "";

                StringBuilder stringBuilder = new StringBuilder();

                String id = Id;
                String relationship = Type;
                // The long forms collapse to their two-letter codes; any other text is kept and
                // upper-cased below.
                if (relationship == "Finish-to-Start (FS)") relationship = "FS";
                if (relationship == "Start-to-Start (SS)") relationship = "SS";
                if (relationship == "Finish-to-Finish (FF)") relationship = "FF";
                if (relationship == "Start-to-Finish (SF)") relationship = "SF";
                String lag = Lag;

                if (!string.IsNullOrEmpty(id))
                {
                    stringBuilder.Append(id);
                    // A missing type is treated as FS, and FS is not written unless a lag follows.
                    if (string.IsNullOrEmpty(relationship)) relationship = "FS";
                    relationship = relationship.ToUpper();
                    if (relationship != "FS")
                    {
                        stringBuilder.Append(relationship);
                    }
                    // A lag whose leading number is zero counts as zero and is left out; FS is
                    // written out explicitly only when a lag follows.
                    if (!string.IsNullOrEmpty(lag) && !(lag.StartsWith("0") &&
                        lag.TakeWhile(c => char.IsDigit(c) || c == '.' || c == ',').All(c => c == '0' || c == '.' || c == ',')))
                    {
                        if (relationship == "FS") stringBuilder.Append(relationship);
                        // Example: Id "7", type FS and lag "2d" give "7FS+2d". Lag "-1d" gives
                        // "7FS-1d", because a leading minus is kept as the sign. Lag "0 days"
                        // gives just "7".
                        if (lag.StartsWith("-"))
                        {
                            stringBuilder.Append(lag);
                        }
                        else
                        {
                            stringBuilder.Append("+" + lag);
                        }
                    }
                }

                return stringBuilder.ToString();
            }
        }
    }
}
