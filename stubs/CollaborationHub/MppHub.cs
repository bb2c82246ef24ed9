// Stand-in: the hub "mppHub" of the collaboration service, written from the calls of 005's
// CollaborationManager (the method names of 001's MppHub). A plan is a file of the plans folder,
// named by the file id the manager joins with (Microsoft Project XML, or the .mpp that 006 writes);
// it is read and saved with 006's MPPFile, opened as the app opens a plan (with the views of the
// app's start project, the Gantt chart active), and turned into 001's models by 001's MppConvertor.
// Edits change the plan through 006, save it back to its file and push "updateProject" to every
// connection on that plan (a change that 006 refuses answers a hub error instead); focus moves push
// "updateFocusCells", joins and leaves "updateUsers".
// A plan with a "<file id>.password" file beside it opens only with that password (JoinMpp answers
// WrongPassword otherwise). Paste, Delete, MoveTask, the bar styles and the split actions are not
// served: they answer a hub error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CollaborationService.Shared.Convertors;
using CollaborationService.Shared.Models;
using CollaborationService.Shared.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValdeTra.Mpp;
using MppTask = ValdeTra.Mpp.Task;

namespace CollaborationHub
{
    public class MppHub
    {
        private static readonly int[] Colors = { unchecked((int)0xFF1E88E5), unchecked((int)0xFFE53935), unchecked((int)0xFF8E24AA), unchecked((int)0xFFFB8C00), unchecked((int)0xFF00897B) };

        private readonly string folder;
        private readonly Dictionary<string, Plan> plans = new Dictionary<string, Plan>();

        public MppHub(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// An open plan and the connections that joined it.
        /// </summary>
        public class Plan
        {
            public string Path;
            public MPPFile File;
            public MppConvertor Convertor;
            public DateTime TimeStamp = DateTime.UtcNow;
            public bool Saving;
            public int LastUserId;
            public readonly List<HubServer.Connection> Connections = new List<HubServer.Connection>();
        }

        /// <summary>
        /// Runs a hub call {"H","M","A","I"} for the connection; the answer is {"I","R"} or {"I","E"}.
        /// </summary>
        public JObject Invoke(HubServer.Connection caller, JObject call)
        {
            var answer = new JObject(new JProperty("I", call["I"]));
            var args = (JArray)call["A"] ?? new JArray();
            var method = (string)call["M"];
            try
            {
                object result;
                if (method == "JoinMpp")
                    result = Join(caller, (string)args[0], (string)args[1], (string)args[3]);
                else if (caller.Plan == null)
                    throw new InvalidOperationException("Join a plan first.");
                else
                    lock (caller.Plan)
                        result = Call(caller, caller.Plan, method, args);
                if (result != null)
                    answer["R"] = JToken.FromObject(result);
            }
            catch (Exception e)
            {
                answer["E"] = e.Message;
            }
            return answer;
        }

        private JoinMppResult Join(HubServer.Connection caller, string fileId, string name, string password)
        {
            var path = Path.Combine(folder, fileId ?? "");
            if (string.IsNullOrEmpty(fileId) || Path.GetFileName(fileId) != fileId || !File.Exists(path))
                return new JoinMppResult { UserId = -1, ErrorCode = JoinMppResult.ErrorCodes.Other };
            if (File.Exists(path + ".password") && File.ReadAllText(path + ".password").Trim() != password)
                return new JoinMppResult { UserId = -1, ErrorCode = JoinMppResult.ErrorCodes.WrongPassword };
            Leave(caller);
            Plan plan;
            lock (plans)
            {
                if (!plans.TryGetValue(path, out plan))
                    plans[path] = plan = Open(path);
            }
            lock (plan)
            {
                int id = ++plan.LastUserId;
                caller.User = new UserModel { Id = id, Name = name, Color = Colors[id % Colors.Length] };
                caller.Plan = plan;
                plan.Connections.Add(caller);
                PushAll(plan, "updateUsers");
                return new JoinMppResult { UserId = id };
            }
        }

        private static Plan Open(string path)
        {
            var lang = new Lang();
            var global = new MPPFile("Global.xml", 0, lang, null);
            using (var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", "starten.dat")))
                global.SetGlobal(stream, lang, new OptionsViewDate(lang));
            var file = new MPPFile(lang, false, global, false, false);
            using (var stream = File.OpenRead(path))
                file.ImportFromXML(stream);
            file.PostProcessing();
            file.ActiveViewData = file.Views.Values.First(v => v.ScreenType == ScreenTypes.GanttChart);
            var plan = new Plan { Path = path, File = file, Convertor = new MppConvertor(file) };
            // The convertor pauses undo for the bulk rebuild of UpdateMpp, which the hub never
            // runs: the hub's plan keeps its edits for Undo and Redo.
            file.undoManager.IsRegisteringPaused = false;
            return plan;
        }

        /// <summary>
        /// The connection leaves its plan (on abort, or when it joins another).
        /// </summary>
        public void Leave(HubServer.Connection connection)
        {
            var plan = connection.Plan;
            if (plan == null) return;
            lock (plan)
            {
                plan.Connections.Remove(connection);
                connection.Plan = null;
                PushAll(plan, "updateUsers");
            }
        }

        private object Call(HubServer.Connection caller, Plan plan, string method, JArray args)
        {
            MPPFile file = plan.File;
            MppTask Task(JToken uniqueId) => (MppTask)file.TasksUniqueIDs[(int)uniqueId] ?? throw new ArgumentException("No task " + uniqueId);
            void SetField(MppTask task, int field, string value)
            {
                if (!task.SetField(field, value)) throw new InvalidOperationException("Task " + task.UniqueID + " refused the change.");
            }
            switch (method)
            {
                case "GetProjectModelTimeStamp":
                    return plan.TimeStamp;
                case "GetProjectModelCompressed":
                    return StringCompressor.CompressString(JsonConvert.SerializeObject(plan.Convertor.GetProjectModel()));
                case "GetOtherTaskFieldsCompressed":
                    return StringCompressor.CompressString(JsonConvert.SerializeObject(plan.Convertor.GetTaskOtherFields(args[0].ToObject<List<int>>())));
                case "GetUsers":
                    return plan.Connections.Select(c => c.User).ToList();
                case "GetFocusCells":
                    return FocusCells(plan);
                case "IsProjectSaving":
                    return plan.Saving;
                case "SelectFocusCell":
                case "SelectFocusCellEmptyTRow":
                    caller.Focus = new FocusCellModel { UserId = caller.User.Id, Color = caller.User.Color, FieldType = (int)args[1], InEdit = (bool)args[2] };
                    if (method == "SelectFocusCell")
                        caller.Focus.TaskUniqueId = (int)args[0];
                    else
                        caller.Focus.EmptyRowIndex = (int)args[0];
                    PushAll(plan, "updateFocusCells", FocusCells(plan));
                    return null;
                case "SetField":
                    SetField(Task(args[0]), (int)args[1], (string)args[2]);
                    break;
                case "SetTextStyle":
                    var style = args[0].ToObject<TextStyleEx>();
                    var key = (string)file.Lang.HPVDictionary["kView_Gantt_Chart"];
                    foreach (var cell in args[1].ToObject<List<UniqueIdAndFieldType>>())
                    {
                        var task = Task(cell.UniqueId);
                        if (!task.Styles.Contains(key))
                            task.Styles.Add(key, new Format());
                        ((Format)task.Styles[key]).SetTextStyle(style, cell.FieldType);
                    }
                    break;
                case "InsertTaskOnEmptyRows":
                    // The rows above the typed empty row become blank tasks, the row itself a task.
                    for (int i = 0; i < (int)args[0]; i++)
                        file.InsertTask(file.AllTasks.Count, true);
                    int added = file.InsertTask(file.AllTasks.Count, false).UniqueID;
                    Changed(plan);
                    return added;
                case "AddTaskAbove":
                    int above = file.AllTasks.IndexOf(Task(args[0]));
                    for (int i = 0; i < (int)args[1]; i++)
                        file.InsertTask(above, (bool)args[2]);
                    break;
                case "InsertTask":
                    var rows = args[0]["TaskUniqueIdList"]?.ToObject<List<int>>() ?? new List<int>();
                    int row = (int)args[1];
                    file.InsertTask(row >= 0 && row < rows.Count ? file.AllTasks.IndexOf(Task(rows[row])) : file.AllTasks.Count, false);
                    break;
                case "DeleteTasks":
                    file.DeleteTasks(args[0].Select(Task).ToList());
                    break;
                case "Indent":
                case "Outdent":
                    foreach (var task in args[0].Select(Task).ToList())
                        SetField(task, FieldConstants.TASK_OUTLINELEVEL, (task.OutlineLevel + (method == "Indent" ? 1 : -1)).ToString());
                    break;
                case "Undo":
                    file.undoManager.Undo();
                    break;
                case "Redo":
                    file.undoManager.Redo();
                    break;
                default:
                    throw new NotSupportedException("'" + method + "' method could not be resolved.");
            }
            Changed(plan);
            return null;
        }

        private static List<FocusCellModel> FocusCells(Plan plan)
        {
            return plan.Connections.Where(c => c.Focus != null).Select(c => c.Focus).ToList();
        }

        /// <summary>
        /// After an edit: a new time stamp, the plan saved to its file, and every connection told.
        /// </summary>
        private static void Changed(Plan plan)
        {
            var now = DateTime.UtcNow;
            plan.TimeStamp = now > plan.TimeStamp ? now : plan.TimeStamp.AddTicks(1);
            plan.Saving = true;
            PushAll(plan, "projectSaveStatus", true);
            var format = Path.GetExtension(plan.Path).Equals(".xml", StringComparison.OrdinalIgnoreCase) ? "XML" : "MPP";
            using (var stream = plan.File.Save(format, out _))
                File.WriteAllBytes(plan.Path, stream.ToArray());
            plan.Saving = false;
            PushAll(plan, "projectSaveStatus", false);
            PushAll(plan, "updateProject");
        }

        private static void PushAll(Plan plan, string method, params object[] args)
        {
            foreach (var connection in plan.Connections.ToList())
                connection.Push(method, args);
        }
    }
}
