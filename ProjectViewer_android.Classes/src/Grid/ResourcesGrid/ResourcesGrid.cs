/*
 * Shows a task's resource assignments as editable grid rows and turns them back into a save
 * string. ResourcesGrid supplies four localized column titles and plugs a ResourcesGridDataset and
 * a ResourcesGridRowAdapter into BaseGrid. The dataset makes one Resource row per assignment that
 * has a resource, then three blank rows, and gives every row its dataChanged callback. UpdateName,
 * UpdateUnits and UpdateCost change a row's fields and then call back. The callback tops up blank
 * rows and resets the RecyclerView adapter so that all rows are bound again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using ValdeTra.Mpp;
using ProjectViewer_android.Classes.AndroidHelper;
using AndroidX.RecyclerView.Widget;
using ProjectViewer_android.Classes.Grid.BaseGrid;
using ProjectViewer_android.Classes.Layouts.UpAndDown;
using static Android.App.ActionBar;
using static ProjectViewer_android.Classes.Layouts.UpAndDown.UnitsUpdAndDown;

namespace ProjectViewer_android.Classes.Grid.ResourcesGrid
{
    public class ResourcesGrid : BaseGrid.BaseGrid
    {
        /// <summary>
        /// A new array is built on each read, so the titles are whatever
        /// AppActivity.Internationalize returns at that moment.
        /// </summary>
        public override string[] ColumnNames => new String[]
        {
            AppActivity.Internationalize("kResourceFieldColumn_ResourceName"),
            AppActivity.Internationalize("kTaskInfo_AssignmentOwner"),
            AppActivity.Internationalize("kReports_Simple_Units"),
            AppActivity.Internationalize("TASK_COST")
        };


        public ResourcesGrid(Context context, Task task,
            float[] widths) : base(context, task, widths)
        {
            
        }
        /// <summary>
        /// Each grid gets its own dataset built from the task's assignments.
        /// </summary>
        public override BaseDataset CreateDataset(Task task)
        {
            return new ResourcesGridDataset(task);

        }

        public override BaseRowAdapter CreateRowAdapter()
        {
            // Passes the base grid's mDataset and mColumnWidths fields, so the adapter works on
            // the same dataset instance the grid holds.
            return new ResourcesGridRowAdapter(this, Context, mDataset, mColumnWidths);
        }
    }

    public class ResourcesGridDataset : BaseDataset
    {
        /// <summary>
        /// Both must be assigned before any row reports a change, because the dataChanged callback
        /// uses RecyclerView and Adapter.
        /// </summary>
        RecyclerView.Adapter adapter;
        RecyclerView recyclerView;
        private readonly Action dataChanged;

        public override RecyclerView.Adapter Adapter
        {
            get { return adapter; }
            set { this.adapter = value; }
        }
        public override int ItemCount
        {
            get
            {
                return Resources.Count;
            }
        }
        public override RecyclerView RecyclerView
        {
            get { return recyclerView; }
            set { this.recyclerView = value; }
        }
        public readonly List<Resource> Resources = new List<Resource>();

        public ResourcesGridDataset(Task task) {
            // Inside the lambda, dataChanged refers to the field, which is set by the time any row
            // calls it, so rows added by the lambda get the same callback.
            dataChanged = () =>
            {
                
                // If now there are no resources with empty name, add three more resources
                int nonEmptyRowsCount = 0;
                // Despite its name, nonEmptyRowsCount counts rows with an empty name. Three blank
                // rows are appended only when none are left, so a fresh blank row remains after
                // the last one is filled in.
                foreach (var resource in Resources)
                {
                    if (resource.Empty()) { nonEmptyRowsCount++;}
                }

                if (nonEmptyRowsCount == 0)
                {
                    Resources.Add(new Resource(this, dataChanged));
                    Resources.Add(new Resource(this, dataChanged));
                    Resources.Add(new Resource(this, dataChanged));
                }

                // Adapter changed
                RecyclerView.SetAdapter(null);
                // Re-setting the adapter right after clearing it makes the RecyclerView drop its
                // views and bind every row again, including any rows just appended.
                RecyclerView.SetAdapter(Adapter);
            };

            

            // Assignments without a resource get no row.
            foreach (ResourceAssignment assignment in task.ResourceAssignments)
            {
                if (assignment.Resource != null)
                {
                    var resource = new Resource(this, dataChanged);
                    resource.Name = assignment.ResourceName;
                    // Material units are divided by 100 and followed by the label, e.g. Percent
                    // 200 with label t gives "2 t". Cost resources show no units, and other types
                    // use the units' own string.
                    resource.Units =
                        assignment.Resource.Type.ResourceType == MPPResourceTypeEnum.Material ? (assignment.Units.Percent / 100).ToString() + " " + assignment.Resource.MaterialLabel : 
                        assignment.Resource.Type.ResourceType == MPPResourceTypeEnum.Cost ? "" : assignment.Units.ToString();
                    resource.Cost = assignment.Cost.ToString();
                    resource.Type = assignment.Resource.Type.ResourceType;
                    resource.MaterialLabel = assignment.Resource.MaterialLabel;
                    Resources.Add(resource);
                }
            }
             
            // Add empty rows
            Resources.Add(new Resource(this, dataChanged));
            Resources.Add(new Resource(this, dataChanged));
            Resources.Add(new Resource(this, dataChanged));
        }

     

        public override Object GetItem(int position)
        {
            return Resources[position];
        }


        /// <summary>
        /// Joins the text of every named row with commas and skips blank rows, e.g.
        /// "Crane[100%],Cement[2 t]".
        /// </summary>
        public override string GetSaveString()
        {
            var list = new List<string>();
            foreach (var resource in Resources)
            {
                if (resource.Empty() == false)
                {
                    list.Add(resource.ToString());
                }
            }

            return string.Join(",", list);
        }

        /// <summary>
        /// One editable grid row; an empty Name marks it as blank and leaves it out of the save
        /// string.
        /// </summary>
        public class Resource
        {
            public readonly ResourcesGridDataset Dataset;
            public string Name = "";
            public string AssignmentOwner = "";
            public string Units = "";
            public string Cost = "";
            private readonly Action onDataChanged;
            public MPPResourceTypeEnum Type;
            public string MaterialLabel;


            public Resource(ResourcesGridDataset dataset, Action onDataChanged)
            {
                
                Dataset = dataset;
                this.onDataChanged = onDataChanged;
            }

            public void UpdateName(string name)
            {
                // Comparison ignores case, so retyping the same name in a different case changes
                // nothing and fires no callback.
                if (Name.ToLower().Equals(name.ToLower())) { return; }

                // Find the resource with the same name
                ValdeTra.Mpp.Resource foundResource = AppActivity.MPPFile.AllResources.Cast<ValdeTra.Mpp.Resource>().Select(r => r).ToList()
                .Find(res => res.Name.ToLower().Equals(name.ToLower()));
                
                
                Name = name;
                // The lookup takes the first project resource whose name matches ignoring case.
                // With no match the row becomes a work resource at 100% with no cost; a match
                // copies its type, material label and cost.
                if(foundResource == null)
                {
                    SetValuesForUnitsIfNeeded(MPPResourceTypeEnum.Work, "");
                    Cost = "";
                }
                else
                {
                    SetValuesForUnitsIfNeeded(foundResource.Type.ResourceType, foundResource.MaterialLabel);
                    Cost = foundResource.Cost.ToString();
                }

                DataChanged();
            }

            /// <summary>
            /// Type and label are always stored. Units is reset only for work (100%), material (1
            /// plus the label) and cost (empty); any other type keeps its old units.
            /// </summary>
            private void SetValuesForUnitsIfNeeded(MPPResourceTypeEnum resourceType, string materialLabel)
            {
                this.Type = resourceType;
                this.MaterialLabel = materialLabel;

                if (resourceType == MPPResourceTypeEnum.Work)
                {
                    Units = "100%"; 
                }
                else if (resourceType.Equals(MPPResourceTypeEnum.Material))
                {
                    Units = 1.ToString() + " " + materialLabel; 
                }
                else if (resourceType.Equals(MPPResourceTypeEnum.Cost))
                {
                    Units = ""; 
                }

            }


            public void UpdateUnits(UnitsUpdAndDown control)
            {
                this.SetCorrectValuesAndSuffixesForUnits(control);
                DataChanged();
            }

            /// <summary>
            /// Stores the typed text unchanged and marks the row as a cost resource.
            /// </summary>
            public void UpdateCost(EditText control)
            {
                Cost = control.Text;
                Type = MPPResourceTypeEnum.Cost;
                DataChanged();
            }

            /// <summary>
            /// Work input is rounded to a whole percent, e.g. a validated 49.6 becomes "50%". Every
            /// other type, cost included, takes the validated float followed by the control's
            /// material label.
            /// </summary>
            private void SetCorrectValuesAndSuffixesForUnits(UnitsUpdAndDown control)
            {
               if(control.ResourceType == MPPResourceTypeEnum.Work)
                {
                    int newValue = (int) System.Math.Round(control.Validator.GetValidatedUserInputForWork(control.Text));
                    Units = newValue.ToString() + "%";
                }else {
                    float newValue = control.Validator.GetValidatedUserInputForMaterial(control.Text);
                    Units = newValue.ToString() + " " + control.MaterialLabel;
                }

               Type = control.ResourceType;             


            }

            public bool Empty()
            {
                return string.IsNullOrEmpty(Name); 

            }

            /// <summary>
            /// Calls the dataset's shared callback, which may append blank rows and rebinds the
            /// whole list.
            /// </summary>
            public void DataChanged()
            {
                // Notify adapter + everything else what's recsponsible for that
                onDataChanged();
            }

            /// <summary>
            /// A nameless row gives an empty string. Otherwise the name is followed by the units in
            /// brackets, or by the cost when units are empty, e.g. Name "Fee", Units "", Cost "300"
            /// gives "Fee[300]".
            /// </summary>
            public override string ToString()
            {
                var resourceBuilder = new StringBuilder();
                if (!string.IsNullOrEmpty(Name))
                {
                    resourceBuilder.Append(Name);

                    if (!string.IsNullOrEmpty(Units))
                    {
                        resourceBuilder.Append("[" + Units + "]");
                    }
                    else if (!string.IsNullOrEmpty(Cost))

                    {
                        resourceBuilder.Append("[" + Cost + "]");

                    }
                }

                return resourceBuilder.ToString();
            }


        }
    }

    /// <summary>
    /// Fills ResourcesGridRowViewHolder rows from the dataset's Resource objects.
    /// </summary>
    public class ResourcesGridRowAdapter : BaseRowAdapter
    {
        public ResourcesGridRowAdapter(BaseGrid.BaseGrid grid, Context context, BaseDataset dataset, float[] widths) : base(grid, context, dataset, widths)
        {
        }

        public override BaseRowViewHolder CreateViewHolder(View v, float[] widths)
        {
            return new ResourcesGridRowViewHolder(v, widths);
        }

        public override void PopulateViewHolder(BaseRowViewHolder viewHolder, int position)
        {
            // The cast needs a dataset whose GetItem returns ResourcesGridDataset.Resource, as
            // ResourcesGridDataset does.
            var resource = (ResourcesGridDataset.Resource)mDataset.GetItem(position);
            ((ResourcesGridRowViewHolder)viewHolder).SetResource(resource);
        }
    }
}
