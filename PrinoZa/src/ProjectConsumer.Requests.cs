/*
 * Converts a parsed MPP file into draft project objects and drives a Project Server site through
 * its REST and CSOM endpoints. ProjectSetData builds project.Draft from the file, filling in
 * tasks, links, resources and assignments. Lookup dictionaries keyed by MPP UniqueID connect these
 * objects. A write follows a fixed order: check out, batch-post the draft's created and updated
 * items, then check in or publish and poll until IsCheckedOut reads False. The read path loads the
 * draft collections and queues referenced objects into project.Items for one batched GET.
 * ClientObject and its shared serializer settings turn each entity to and from JSON. The methods
 * share the project, ecf, customFields, lang and waitPublish fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

using ValdeTra.Mpp;
using PrinoZa.Utils.ExtensionMethods;
using Task = ValdeTra.Mpp.Task;

namespace PrinoZa
{
    public partial class ProjectConsumer : SharepointConsumer
    {
        #region set data
        /// <summary>
        /// Builds project.Draft from the file in a fixed order: settings, tasks, links, resources,
        /// then assignments. Links and assignments find their tasks and resources through
        /// TaskLookup and ResourceLookup by UniqueID, so those lookups must be filled first. A key
        /// missing from a lookup makes the indexer throw KeyNotFoundException.
        /// </summary>
        private void ProjectSetData(PublishedProject project, MPPFile file)
        {
            // project
            project.Draft = new DraftProject(project.Id, project.Name, file.ProjectHeader.StartDate);
#pragma warning disable CS0618 // Type or member is obsolete
            // If even one setting differs from the values tested here, all the settings below are
            // copied, not just the ones that differ.
            if (file.ProjectHeader.StatusDate != DateTime.MinValue ||
#pragma warning restore CS0618 // Type or member is obsolete
                file.ProjectHeader.WeekStartDay != 0 || file.ProjectHeader.FiscalYear != 1 || file.DefaultSettings.DefaultHoursInDay != 8 ||
                file.DefaultSettings.DefaultHoursInWeek != 40 ||
                file.CurrencySettings.getCurrencyName() != "USD" || file.CurrencySettings.CurrencyDigits != 2 || file.CurrencySettings.CurrencySymbol != "$")
            {
#pragma warning disable CS0618 // Type or member is obsolete
                project.Draft.StatusDate = file.ProjectHeader.StatusDate;
#pragma warning restore CS0618 // Type or member is obsolete
                project.Draft.WeekStartDay = (short)file.ProjectHeader.WeekStartDay;
                project.Draft.FiscalYearStartMonth = (short)file.ProjectHeader.FiscalYear;
                // The short cast applies to the hour count before it is multiplied by 60, so 8
                // hours gives 480 minutes and 40 hours a week gives 2400.
                project.Draft.MinutesPerDay = (short)file.DefaultSettings.DefaultHoursInDay * 60;
                project.Draft.MinutesPerWeek = (short)file.DefaultSettings.DefaultHoursInWeek * 60;
                project.Draft.DaysPerMonth = (short)file.DefaultSettings.DefaultDaysPerMonth;
                project.Draft.CurrencyCode = file.CurrencySettings.getCurrencyName();
                project.Draft.CurrencyDigits = file.CurrencySettings.CurrencyDigits;
                project.Draft.CurrencyPosition = file.CurrencySettings.SymbolPosition.ToCSOMSymbolPosition();
                project.Draft.CurrencySymbol = file.CurrencySettings.CurrencySymbol;
                project.Draft.Description = "Project Plan 365";
            }

            // tasks
            DraftTask previous = null;
            foreach (Task task in file.AllTasks)
            {
                // A task with UniqueID 0 gets no draft and no lookup entry. A child whose parent
                // has UniqueID 0 therefore gets no ParentId.
                if (task.UniqueID == 0) continue;
                DraftTask draftTask = new DraftTask(project.Draft);
                // Dictionary.Add throws if two tasks share a UniqueID.
                project.Draft.TaskLookup.Add(task.UniqueID, draftTask);
                if (task.ParentTask != null && task.ParentTask.UniqueID != 0)
                {
                    // The parent must already be in TaskLookup, so this relies on AllTasks listing
                    // each parent before its children.
                    DraftTask draftParentTask = project.Draft.TaskLookup[task.ParentTask.UniqueID];
                    draftTask.CreationInformation.ParentId = draftParentTask.Id;
                }
                if (previous != null)
                {
                    // previous is the task created just before, whatever its level, so each task
                    // is placed directly after the one before it in file order.
                    draftTask.CreationInformation.AddAfterId = previous.Id;
                }
                // A zero duration is sent as the explicit string "0d" in the creation data.
                if (!task.IsNull && (task.Duration.Duration == 0)) draftTask.CreationInformation.Duration = "0d";

                // A null (blank) task still gets a draft, a position and a place in the lookup,
                // but no name or notes.
                if (!task.IsNull)
                {
                    draftTask.CreationInformation.Name = task.Name;
                    draftTask.CreationInformation.Notes = task.NotesText;
                }

                // save last draftTask
                previous = draftTask;

                // set task data
                SetTaskData(draftTask, task);
            }

            // links
            foreach (MPPRelation rel in file.GetAllRelations())
            {
                // Both ends of every relation must be in TaskLookup, so a relation that touches a
                // task with UniqueID 0 would throw. The relation type is passed on as its integer
                // value.
                DraftTask successor = project.Draft.TaskLookup[rel.RelTask.UniqueID];
                DraftTask predecessor = project.Draft.TaskLookup[rel.ParentTask.UniqueID];
                DraftLink link = new DraftLink(project.Draft, successor, predecessor, (int)rel.Type);
            }

            // resources
            foreach (Resource res in file.AllResources)
            {
                // Only non-null work resources get drafts. Every other resource is left out of
                // ResourceLookup.
                if (res.IsNull) continue;
                if (!res.IsWork()) continue;
                DraftResource draftRes = new DraftResource(project.Draft, res.Name);
                project.Draft.ResourceLookup.Add(res.UniqueID, draftRes);

                // set res data
                SetResourceData(draftRes, res);
            }

            // assignments
            foreach (ResourceAssignment assign in file.AllResourceAssignments)
            {
                if (assign.Resource == null) continue;
                // An assignment whose resource never entered ResourceLookup, such as a non-work
                // resource, is skipped instead of throwing.
                if (!project.Draft.ResourceLookup.ContainsKey(assign.Resource.UniqueID)) continue; // non work resource

                DraftTask draftTask = project.Draft.TaskLookup[assign.Task.UniqueID];
                DraftResource draftResource = project.Draft.ResourceLookup[assign.Resource.UniqueID];
                DraftAssignment draftAssign = new DraftAssignment(project.Draft, draftTask, draftResource);

                // set assign data
                SetAssignmentData(draftAssign, assign);
            }
        }
        /// <summary>
        /// Returns early for null tasks and for automatic summary tasks, so those keep only their
        /// creation information. Manual summary tasks are filled in like ordinary tasks.
        /// ConstraintType is shifted by one, so MPP constraint value 0 becomes 1. Zero spans become
        /// TimeSpan.MinValue through GetSpan.
        /// </summary>
        private void SetTaskData(DraftTask draftTask, Task task)
        {
            if (task.IsNull) return;
            if (task.Summary.Bool && !task.IsManual) return;

            draftTask.CreationInformation.IsManual = task.IsManual;
            draftTask.Name = task.Name;
            draftTask.Start = task.Start.Date;
            draftTask.Finish = task.Finish.Date;
            draftTask.Deadline = task.Deadline.Date;
            draftTask.ConstraintStartEnd = task.ConstraintDate.Date;
            draftTask.FixedCost = (double)task.FixedCost.Cost;
            draftTask.IsActive = task.Active.Bool;
            draftTask.IsManual = task.IsManual;
            draftTask.IsMarked = task.Marked.Bool;
            draftTask.IsMilestone = task.Milestone.Bool;
            draftTask.Priority = task.Priority;
            draftTask.TaskType = (TaskType)task.Type.TaskType;
            draftTask.ConstraintType = (ConstraintType)((int)task.ConstraintType.Type + 1);
            draftTask.DurationTimeSpan = GetSpan(task.Duration.Span());
            draftTask.WorkTimeSpan = GetSpan(task.Work.Span());
            draftTask.PercentComplete = (int)task.PercentComplete.Percent;

            // custom fields
            draftTask.Custom = new Dictionary<string, object>();
            // Custom values are taken from ecf.Task_Values where the uid matches this task. Each
            // is keyed by its field's EnterpriseId, and a repeated field for the same task makes
            // Add throw.
            if (ecf != null && ecf.Task_Values != null)
            {
                foreach (EnterpriseCustomFields.ValueItem v in ecf.Task_Values)
                {
                    if (v.uid != task.UniqueID) continue;
                    CustomField field = (CustomField)ecf.Task_Fields[v.fieldid];
                    draftTask.Custom.Add(field.EnterpriseId, v.value);
                }
            }
        }
        /// <summary>
        /// Most text fields are copied only when they are not empty, so empty values are left unset
        /// on the draft.
        /// </summary>
        private void SetResourceData(DraftResource draftRes, Resource res)
        {
            if (res.Phonetics != string.Empty) draftRes.Phonetics = res.Phonetics;
            // Initials are sent unless they are one character that begins the name. For example,
            // name "Anna" with initials "A" sends nothing, while "AB" or "X" is sent.
            if (res.Initials.Length != 1 || !res.Name.StartsWith(res.Initials)) draftRes.Initials = res.Initials;
            if (res.Group != string.Empty) draftRes.Group = res.Group;
            if (res.EmailAddress != string.Empty) draftRes.Email = res.EmailAddress;
            draftRes.CostPerUse = (double)res.CostPerUse.Cost;
            if (res.Code != string.Empty) draftRes.Code = res.Code;
            draftRes.StandardRate = (double)res.StandardRate.Cost;
            // Capacity is sent only when the value is not 100. It is divided by 100, so 50
            // gives 0.5.
            if (res.MaxUnits.Percent != 100) draftRes.MaximumCapacity = (double)res.MaxUnits.Percent / 100;
            // Material and cost resources use material rate units. An empty material label is
            // replaced by a single space, so the label is never empty for these resources.
            if (res.IsMaterial() || res.IsCost()) {
                draftRes.StandardRateUnits = StandardRateFormat.Material;
                draftRes.MaterialLabel = string.IsNullOrEmpty(res.MaterialLabel) ? " " : res.MaterialLabel;
            }

            // custom fields
            draftRes.Custom = new Dictionary<string, object>();
            // Resource custom values are matched the same way as task values, using
            // ecf.Resource_Values and ecf.Resource_Fields.
            if (ecf != null && ecf.Resource_Values != null)
            {
                foreach (EnterpriseCustomFields.ValueItem v in ecf.Resource_Values)
                {
                    if (v.uid != res.UniqueID) continue;
                    CustomField field = (CustomField)ecf.Resource_Fields[v.fieldid];
                    draftRes.Custom.Add(field.EnterpriseId, v.value);
                }
            }

        }
        private void SetAssignmentData(DraftAssignment draftAssign, ResourceAssignment assign)
        {
            // Units are sent only when they are not 100 percent, as a fraction: 50 gives 0.5 and
            // 150 gives 1.5.
            if (assign.Units.Percent != 100) draftAssign.ResourceCapacity = (double)assign.Units.Percent/100;
        }
        /// <summary>
        /// Zero is returned as MinValue. For a plain TimeSpan property, Zero equals the default
        /// that ClientObject.js drops with DefaultValueHandling.Ignore, while MinValue is kept.
        /// TimespanConverter then writes MinValue as zero ("PT0S"), so a zero span is still sent.
        /// </summary>
        private TimeSpan GetSpan(TimeSpan span)
        {
            return span == TimeSpan.Zero ? TimeSpan.MinValue : span;
        }
        #endregion

        #region MPP
        /// <summary>
        /// Rewinds the stream before parsing, so a stream that was already read can be passed in.
        /// The lang field must be set before process runs, and DatePattern is built afterwards from
        /// the same language. Any parse failure is rethrown as MPXException with the inner
        /// exception kept.
        /// </summary>
        private MPPFile OpenMPP(Stream stream)
        {
            MPPFile file = new MPPFile();
            stream.Seek(0, SeekOrigin.Begin);
            try
            {
                file.Lang = lang;
                file.process(stream);
                file.DatePattern = new MPPDatePattern(file.Lang);
            }
            catch (Exception e)
            {
                throw new MPXException("kException_SAVE_OPEN", e);
            }

            return file;
        }
        /// <summary>
        /// Creates an empty MPP file in the current language. The optional global file is passed
        /// through to the constructor.
        /// </summary>
        private MPPFile CreateMPP(MPPFile global=null)
        {
            return new MPPFile(lang, true, global, false, false);
        }
        #endregion

        #region requests
        /// <summary>
        /// Lists the server's projects. The REST branch returns d.results and turns any failure
        /// into an empty array, so the name and id lookups then return their defaults. The CSOM
        /// branch asks for each project's Name, Id, IsCheckedOut, owner and checked-out-by login
        /// names, and CheckedOutDate.
        /// </summary>
        private JArray GetProjects(bool isRest = true)
        {
            if (isRest)
            {
                try
                {
                    string json = RestRequest("ProjectServer/Projects", "GET", "", true);
                    JObject obj = JObject.Parse(json);
                    return obj["d"]["results"] as JArray;
                }
                catch (Exception)
                {
                    return new JArray();
                }
            }
            else {
                string body = (@"<Request AddExpandoFieldTypeSuffix=""true"" SchemaVersion=""15.0.0.0"" LibraryVersion=""16.0.0.0"" ApplicationName="".NET Library"" xmlns=""http://schemas.microsoft.com/sharepoint/clientquery/2009""><Actions><ObjectPath Id=""20"" ObjectPathId=""19"" /><Query Id=""21"" ObjectPathId=""19""><Query SelectAllProperties=""false""><Properties /></Query><ChildItemQuery SelectAllProperties=""false""><Properties><Property Name=""Name"" ScalarProperty=""true"" /><Property Name=""Id"" ScalarProperty=""true"" /><Property Name=""IsCheckedOut"" ScalarProperty=""true"" /><Property Name=""Owner""><Query SelectAllProperties=""false""><Properties><Property Name=""LoginName"" ScalarProperty=""true"" /></Properties></Query></Property><Property Name=""CheckedOutBy""><Query SelectAllProperties=""false""><Properties><Property Name=""LoginName"" ScalarProperty=""true"" /></Properties></Query></Property><Property Name=""CheckedOutDate"" ScalarProperty=""true"" /></Properties></ChildItemQuery></Query></Actions><ObjectPaths><Property Id=""19"" ParentId=""1"" Name=""Projects"" /><Constructor Id=""1"" TypeId=""{3a609e5f-e2a1-497c-87a2-e5e8a781c096}"" /></ObjectPaths></Request>");
                string json = CSOMRequest(body);
                // Takes the value of the last property of the last object in the response array.
                // The result is null if that value is not an array. Unlike the REST branch, errors
                // here propagate to the caller.
                return JArray.Parse(json).Last.Last.Last as JArray;
            }
        }
        #endregion

        #region non-transaction
        private void ProjectGetDataRest()
        {
            ProjectGetItemsRest();
        }
        /// <summary>
        /// Loads custom fields and project properties, then the draft collections of tasks, links,
        /// resources and assignments. It next queues the objects these refer to without sending
        /// requests. One batch GET then refreshes everything queued in project.Items.
        /// </summary>
        private void ProjectGetItemsRest()
        {
            ProjectGetCustomFields();
            ProjectGetProperties();
            ProjectGetItems(project.Tasks, true);
            ProjectGetItems(project.TaskLinks, true);
            ProjectGetItems(project.ProjectResources, true);
            ProjectGetItems(project.Assignments, true);

            foreach (PublishedTask task in project.Tasks.Items) ProjectGetItem(task.Parent);
            foreach (PublishedLink link in project.TaskLinks.Items)
            {
                ProjectGetItem(link.Start);
                ProjectGetItem(link.End);
            }
            foreach (PublishedAssignment assign in project.Assignments.Items)
            {
                ProjectGetItem(assign.Task);
                ProjectGetItem(assign.Resource);
            }

            string[] jsons = RestRequestGetBatch(project.Items);
            int i = 0;
            // Responses are matched to items by position, so they are applied only when the counts
            // agree. Otherwise no queued item is updated. The queue also holds items already
            // fetched by ProjectGetCustomFields and ProjectGetProperties, so those are fetched
            // again.
            if (jsons.Length == project.Items.Count) foreach (ClientObject o in project.Items) o.Update(jsons[i++]);
        }
        /// <summary>
        /// Replaces customFields with a fresh set. For each field, its lookup table and entity type
        /// are fetched at once through their deferred uri, then the table's entries are loaded from
        /// the published (non-draft) URL.
        /// </summary>
        private void ProjectGetCustomFields()
        {
            string endpoint = "ProjectServer/";
            customFields = new ProjectCustomFields();
            string json = RestRequest(endpoint + "CustomFields", project.Method, "", true);
            customFields.Update(json);
            foreach (ProjectCustomField cf in customFields.Items)
            {
                ProjectGetItem(cf.LookupTable, true);
                ProjectGetItem(cf.EntityType, true);
                ProjectGetItems(cf.LookupTable.Entries);
            }
        }
        /// <summary>
        /// Reads the project properties from project.Endpoint, which SetEndpoint fills, and queues
        /// the project summary task for the later batch.
        /// </summary>
        private void ProjectGetProperties()
        {
            string endpoint = "ProjectServer/";
            string json = RestRequest(endpoint + project.Endpoint, project.Method, "", true);
            project.Update(json);
            ProjectGetItem(project.ProjectSummaryTask);
        }

        /// <summary>
        /// Every item is queued in project.Items, including those fetched immediately, so later
        /// batches include them too.
        /// </summary>
        private void ProjectGetItem(ClientObject item, bool sendRequeest = false)
        {
            project.Items.Add(item);
            if (sendRequeest)
            {
                string json = RestRequest(item.__deferred.uri, project.Method, "", true);
                item.Update(json);
            }
        }
        /// <summary>
        /// A null collection is ignored. Otherwise the collection is filled from its deferred uri,
        /// rewritten to the draft URL when useDraft is set.
        /// </summary>
        private void ProjectGetItems(ClientCollection items, bool useDraft = false)
        {
            if (items == null) return;
            string uri = GetDraftURL(items.__deferred.uri, useDraft);
            string json = RestRequest(uri, project.Method, "", true);
            items.Update(json);
        }
        private string GetDraftURL(string url, bool useDraft = true)
        {
            // Every ")/" gets "Draft/" inserted after it. For example, ".../Projects('g')/Tasks"
            // becomes ".../Projects('g')/Draft/Tasks".
            return useDraft ? url.Replace(")/", ")/Draft/") : url;
        }

        #endregion

        #region transaction

        /// <summary>
        /// Runs only for the Online version and returns early when the draft has nothing to send.
        /// ProjectIdByGuid must run first because check-out sends the resulting ObjectID. Check-out
        /// then sets the draft's ObjectID, which the update uses. Any exception in the sequence is
        /// discarded.
        /// </summary>
        private void ProjectUpdatePropertiesCSOM()
        {
            try
            {
                if (Version == SharepointConsumer.Versions.Online)
                {
                    if (project.Draft.Skip()) return;
                    project.ObjectID = ProjectIdByGuid(project.Id);
                    ProjectCheckOut(false);
                    ProjectUpdateProperties(false);
                    ProjectCheckIn(false);
                }
            }
            catch { }
        }

        /// <summary>
        /// The REST write path: check out, send all created and updated draft items in one batch,
        /// then publish and wait for check-in.
        /// </summary>
        private void ProjectSetDataRest()
        {
            ProjectCheckOut();
            ProjectSetItems();
            ProjectCheckIn();
        }

        #region update properties

        /// <summary>
        /// REST sends the whole draft as a PATCH. CSOM builds one SetProperty action per property
        /// on object path 48, whose identity is project.Draft.ObjectID.
        /// </summary>
        private void ProjectUpdateProperties(bool isRest = true)
        {
            if (isRest)
            {
                RestRequest($"ProjectServer/Projects('{project.Draft.Id.ToString()}')/Draft", "PATCH", project.Draft.ToString(), false);
            }
            else
            {
                StringBuilder param = new StringBuilder();
                // Action ids start at 58. Trace: the ten properties take 58 through 67, leaving i
                // at 68 for the Update method path, while 69 and 70 go to its ObjectPath and Query
                // actions.
                int i = 58;

                i = PropertiesAdd(param, "CurrencyCode", project.Draft.CurrencyCode, "String", i);
                i = PropertiesAdd(param, "CurrencyDigits", project.Draft.CurrencyDigits, "Enum", i);
                i = PropertiesAdd(param, "CurrencyPosition", (int)project.Draft.CurrencyPosition, "Enum", i);
                i = PropertiesAdd(param, "CurrencySymbol", project.Draft.CurrencySymbol, "String", i);
                i = PropertiesAdd(param, "DaysPerMonth", project.Draft.DaysPerMonth, "Int16", i);
                i = PropertiesAdd(param, "Description", project.Draft.Description, "String", i);
                i = PropertiesAdd(param, "FiscalYearStartMonth", project.Draft.FiscalYearStartMonth, "Int16", i);
                i = PropertiesAdd(param, "MinutesPerDay", project.Draft.MinutesPerDay, "Int32", i);
                i = PropertiesAdd(param, "MinutesPerWeek", project.Draft.MinutesPerWeek, "Int32", i);
                i = PropertiesAdd(param, "WeekStartDay", project.Draft.WeekStartDay, "Int16", i);
                string body = (String.Concat("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" ApplicationName=\".NET Library\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\"><Actions>", param, "<ObjectPath Id=\"", i + 1, "\" ObjectPathId=\"", i, "\" /><Query Id=\"", i + 2, "\" ObjectPathId=\"", i, "\"><Query SelectAllProperties=\"true\"><Properties /></Query></Query></Actions><ObjectPaths><Identity Id=\"48\" Name=\"", project.Draft.ObjectID, "\" /><Method Id=\"", i, "\" ParentId=\"48\" Name=\"Update\" /></ObjectPaths></Request>")
                );
                string json = CSOMRequest(body);
            }

        }
        /// <summary>
        /// Appends one SetProperty element whose parameter text is value.ToString(), and returns
        /// the next free id.
        /// </summary>
        private int PropertiesAdd(StringBuilder param, string name, object value, string type, int id)
        {
            param.Append("<SetProperty Id=\"");
            param.Append(id);
            param.Append("\" ObjectPathId=\"48\" Name=\"");
            param.Append(name);
            param.Append("\"><Parameter Type=\"");
            param.Append(type);
            param.Append("\">");
            param.Append(value);
            param.Append("</Parameter></SetProperty>");
            return id + 1;
        }

        #endregion

        #region update items
        /// <summary>
        /// Created items are placed before updated ones, so the batch creates objects before it
        /// changes existing ones.
        /// </summary>
        private bool ProjectSetItems()
        {
            List<ClientObject> items = new List<ClientObject>();
            items.AddRange(project.Draft.ItemsCreate);
            items.AddRange(project.Draft.ItemsUpdate);
            string endpoint = $"ProjectServer/Projects('{project.Draft.Id.ToString()}')/Draft/";
            return RestRequestPostBatch(items, endpoint);
        }
        /// <summary>
        /// Sends only the draft's newly created items in one batch.
        /// </summary>
        private bool ProjectCreateItems()
        {
            string endpoint = $"ProjectServer/Projects('{project.Draft.Id.ToString()}')/Draft/";
            return RestRequestPostBatch(project.Draft.ItemsCreate, endpoint);
        }
        /// <summary>
        /// Sends only the draft's updated items in one batch.
        /// </summary>
        private bool ProjectUpdateItems()
        {
            string endpoint = $"ProjectServer/Projects('{project.Draft.Id.ToString()}')/Draft/";
            return RestRequestPostBatch(project.Draft.ItemsUpdate, endpoint);
        }
        /// <summary>
        /// These wrappers send one object per request. Creation goes through ProjectCreateItem and
        /// updates through ProjectUpdateItem, which skips empty payloads.
        /// </summary>
        private void ProjectCreateTask(ProjectTaskCreationInformation info)
        {
            ProjectCreateItem(info);
        }
        private void ProjectUpdateTask(DraftTask info)
        {
            ProjectUpdateItem(info);
        }
        private void ProjectCreateLink(ProjectLinkCreationInformation info)
        {
            ProjectCreateItem(info);
        }
        private void ProjectCreateResource(ProjectResourceCreationInformation info)
        {
            ProjectCreateItem(info);
        }
        private void ProjectUpdateResource(DraftResource info)
        {
            ProjectUpdateItem(info);
        }
        private void ProjectCreateAssignment(ProjectAssignmentCreationInformation info)
        {
            ProjectCreateItem(info);
        }
        private void ProjectUpdateAssignment(DraftAssignment info)
        {
            ProjectUpdateItem(info);
        }
        #endregion
        #endregion

        #region guid and names
        /// <summary>
        /// A REST project URL ends in the GUID followed by two closing characters, so the 36
        /// characters before the last two are parsed. For example, "...Projects('g')" yields g. A
        /// ".mpp" name has every ".mpp" removed and is looked up by name. Anything else gives
        /// Guid.Empty.
        /// </summary>
        private Guid ProjectConvertFileId(string fileId)
        {
            if (fileId.Contains("/_api/ProjectServer/Projects("))
                return new Guid(fileId.Substring(fileId.Length - 38, 36));
            else if (fileId.EndsWith(".mpp"))
                return ProjectGuidByName(fileId.Replace(".mpp", ""));
            else
                return Guid.Empty;
        }
        /// <summary>
        /// Does not stop at the first match, so with duplicate names the last project listed wins.
        /// The result is Guid.Empty when nothing matches or the listing failed.
        /// </summary>
        private Guid ProjectGuidByName(string name)
        {
            Guid guid = Guid.Empty;
            JArray arr = GetProjects(true);
            foreach(JObject js in arr)
            {
                if (js["Name"].ToString() == name)
                {
                    guid = new Guid((js["Id"].ToString()));
                }
            }
            return guid;
        }
        /// <summary>
        /// Returns the first project whose Id equals the GUID's default string form, or an empty
        /// string.
        /// </summary>
        private string ProjectNameByGuid(Guid id)
        {
            string name = String.Empty;
            JArray arr = GetProjects(true);
            foreach (JObject js in arr)
            {
                if (js["Id"].ToString() == id.ToString())
                {
                    name = js["Name"].ToString();
                    break;
                }
            }
            return name;
        }
        /// <summary>
        /// Uses the CSOM listing. In it, the 36 characters after the first six of each Id are
        /// compared with the GUID string. The match's object identity is what the CSOM check-out
        /// request sends as its Identity.
        /// </summary>
        private string ProjectIdByGuid(Guid guid)
        {
            string id = "";
            JArray arr = GetProjects(false);
            foreach (JObject js in arr)
            {
                if (js["Id"].ToString().Substring(6,36) == guid.ToString())
                {
                    id = js["_ObjectIdentity_"].ToString();
                    break;
                }
            }
            return id;
        }
        #endregion


        #region project utils
        /// <summary>
        /// Posts the creation information, records the endpoint from the response, then polls until
        /// the new project can be read.
        /// </summary>
        private bool ProjectCreate()
        {
            string json = RestRequest("ProjectServer/Projects/Add", "POST", project.Draft.CreationInformation.ToString(), true);
            SetEndpoint(json);
            return ProjectWaitJob(project.Draft.CreationInformation.Id);
        }
        /// <summary>
        /// Removes the "/_api/ProjectServer/Projects('&lt;id&gt;')" part built from project.Id from
        /// the response's metadata uri, and stores what remains as project.Endpoint.
        /// </summary>
        private void SetEndpoint(string json)
        {
            JObject o = JObject.Parse(json)["d"] as JObject;
            project.Endpoint = o["__metadata"]["uri"].ToString().Replace($"/_api/ProjectServer/Projects('{project.Id.ToString()}')", "");
        }
        #endregion
        #region low level
        private void ProjectCreateItem(ClientObject item)
        {
            // The HTTP method and the payload wrapping both follow the item's IsNew and IsRead
            // flags.
            RestRequest($"ProjectServer/Projects('{project.Draft.Id.ToString()}')/Draft/" + item.Endpoint, item.Method, item.ToString(), item.IsNew);
        }
        private void ProjectUpdateItem(ClientObject item)
        {
            // An update whose serialized form is "{}" has nothing to change, so no request is
            // sent.
            if (item.ToString() == "{}") return;
            RestRequest($"ProjectServer/Projects('{project.Draft.Id.ToString()}')/Draft/" + item.Endpoint, item.Method, item.ToString(), item.IsNew);
        }
        /// <summary>
        /// Polls with a growing delay of i/5+1 seconds, where i is advanced by the same step. Steps
        /// run 1,1,1,1,1,2,2,2,3,... so i equals the total seconds waited. Polling stops once i
        /// reaches 100, after roughly 100 seconds, or earlier on success. The thread blocks while
        /// waiting, and the last check result is returned.
        /// </summary>
        private bool ProjectWaitJob(Guid guid, bool exists = true, string name = "", string value = "")
        {
            bool b = false;
            int max = 100;
            int step = 1;
            int i;
            for (i = 0; i < max;)
            {
                step = (i / 5) + 1;
                i += step;
                System.Threading.Tasks.Task.Delay(step * 1000).Wait();
                b = ProjectCheckStatus(guid, exists, name, value);
                if (b) break;

            }
            return b;
        }
        /// <summary>
        /// An empty response counts as success only when waiting for the project to be absent
        /// (exists false). A non-empty response with no property name counts as success when exists
        /// is true. With a name, the property's text must equal value. A JSON false prints as
        /// "False", which is what check-in waits for. A parse failure leaves the result false.
        /// </summary>
        private bool ProjectCheckStatus(Guid guid, bool exists = true, string name = "", string value = "")
        {
            bool b = false;
            string json = RestRequest($"ProjectServer/Projects('{guid.ToString()}')", "GET", "", true);
            if (json != string.Empty)
            {
                if (name != string.Empty)
                {
                    try
                    {
                        JObject o = JObject.Parse(json)["d"] as JObject;
                        if (o[name].ToString() == value) b = true;
                    }
                    catch { }
                }
                else b = exists; 
            }
            else b = !exists;
            return b;
        }
        /// <summary>
        /// Creates the draft if it is missing and keeps its Id equal to the project's. In the CSOM
        /// branch, the response's last object gives the project's new identity and the object at
        /// index 4 gives the draft identity. ProjectUpdateProperties(false) needs that draft
        /// identity, so this must run before it.
        /// </summary>
        private void ProjectCheckOut(bool isRest = true)
        {
            if (project.Draft == null) project.Draft = new DraftProject(project.Id, project.Name, project.StartDate);
            project.IsCheckedOut = true;
            project.Draft.Id = project.Id;
            if (isRest)
            {
                RestRequest($"ProjectServer/Projects('{project.Id.ToString()}')/checkOut", "POST", "", true);
            }
            else
            {
                // When waitPublish is set, waits 30 seconds before checking out.
                if (waitPublish) System.Threading.Tasks.Task.Delay(30000).Wait();

                string body = @"<Request AddExpandoFieldTypeSuffix=""true"" SchemaVersion=""15.0.0.0"" LibraryVersion=""16.0.0.0"" ApplicationName="".NET Library"" xmlns=""http://schemas.microsoft.com/sharepoint/clientquery/2009""><Actions><ObjectPath Id=""30"" ObjectPathId=""29"" /><ObjectIdentityQuery Id=""31"" ObjectPathId=""29"" /><ObjectIdentityQuery Id=""32"" ObjectPathId=""25"" /></Actions><ObjectPaths><Method Id=""29"" ParentId=""25"" Name=""CheckOut"" /><Identity Id=""25"" Name=""" +
                  project.ObjectID +
                @""" /></ObjectPaths></Request>";
                string json = CSOMRequest(body);
                JObject o = JArray.Parse(json).Last as JObject;
                JObject o2 = JArray.Parse(json)[4] as JObject;
                project.ObjectID = o["_ObjectIdentity_"].ToString();
                project.Draft.ObjectID = o2["_ObjectIdentity_"].ToString();
            }
        }
        /// <summary>
        /// Clears the flag before sending. Both branches check in with a true argument, then poll
        /// until the project reports IsCheckedOut as False.
        /// </summary>
        private void ProjectCheckIn(bool isRest = true)
        {
            project.IsCheckedOut = false;

            if (isRest)
            {
                RestRequest($"ProjectServer/Projects('{project.Id.ToString()}')/Draft/publish(true)", "POST", "", true);
                ProjectWaitJob(project.Id, true, "IsCheckedOut", "False");
            }
            else
            {
                string body = @"<Request AddExpandoFieldTypeSuffix=""true"" SchemaVersion=""15.0.0.0"" LibraryVersion=""16.0.0.0"" ApplicationName="".NET Library"" xmlns=""http://schemas.microsoft.com/sharepoint/clientquery/2009""><Actions><ObjectPath Id=""77"" ObjectPathId=""76"" /><ObjectPath Id=""79"" ObjectPathId=""78"" /><ObjectIdentityQuery Id=""80"" ObjectPathId=""76"" /><Query Id=""81"" ObjectPathId=""78""><Query SelectAllProperties=""true""><Properties /></Query></Query></Actions><ObjectPaths><Property Id=""76"" ParentId=""39"" Name=""Draft"" /><Method Id=""78"" ParentId=""76"" Name=""CheckIn""><Parameters><Parameter Type=""Boolean"">true</Parameter></Parameters></Method><Identity Id=""39"" Name=""" +
                              project.ObjectID +
                            @""" /></ObjectPaths></Request>";
                string json = CSOMRequest(body);
                ProjectWaitJob(project.Id, true, "IsCheckedOut", "False");
            }
        }
        #endregion

        #region jsonClass
        /// <summary>
        /// Combines the platform's invalid file-name characters with extra punctuation into one
        /// string.
        /// </summary>
        static string invalid = new String(Path.GetInvalidFileNameChars())+ "'°^!§$%&/()=?´`+*#,;:";
        #pragma warning disable CS0649
        /// <summary>
        /// Base for the server's JSON entities. __metadata and __deferred come from the response
        /// wrapper, and __deferred.uri is where related data is fetched from. Endpoint is the path
        /// relative to the draft, and IsNew and IsRead decide the HTTP method.
        /// </summary>
        public class ClientObject
        {
            [JsonProperty]
            public Metadata __metadata { get; set; }

            [JsonProperty]
            public Deferred __deferred { get; set; }

            internal string Endpoint;
            internal bool IsNew;
            internal bool IsRead;
            
            internal string Method
            {
                get
                {
                    // IsRead takes precedence: a read object uses GET even if it is also new.
                    // Otherwise new objects are POSTed and existing ones PATCHed.
                    return IsRead ? "GET" : IsNew ? "POST" : "PATCH";
                } 
            }

            /// <summary>
            /// Creation payloads (IsNew) are wrapped in a parameters object. Skip tests the
            /// unwrapped form.
            /// </summary>
            private string getJson(bool isParam)
            {
                string s = JsonConvert.SerializeObject(this, js);
                if (isParam) s = "{'parameters':" + s + "}";
                return s;
            }

            /// <summary>
            /// Populates this existing instance, so properties missing from the JSON keep their
            /// current values.
            /// </summary>
            public void InitFromJson(string json)
            {
                JsonConvert.PopulateObject(json, this, js);
            }

            /// <summary>
            /// Expects the response's "d" wrapper. An empty string, invalid JSON or a missing "d"
            /// leaves the object unchanged without raising an error.
            /// </summary>
            public void Update(string json)
            {
                if (json != string.Empty)
                {
                    try
                    {
                        JToken token = JObject.Parse(json)["d"];
                        InitFromJson(token.ToString());
                    }
                    catch {}
                }
                
            }

            /// <summary>
            /// Shared by every ClientObject and ClientCollection. Default and null values are left
            /// out of the output, so only fields that were set are sent, and unknown response
            /// members are ignored.
            /// </summary>
            internal static JsonSerializerSettings js;
            static ClientObject()
            {
                js = new JsonSerializerSettings();
                js.DefaultValueHandling = DefaultValueHandling.Ignore;
                js.NullValueHandling = NullValueHandling.Ignore;
                js.MissingMemberHandling = MissingMemberHandling.Ignore;
                js.Converters.Add(new TimespanConverter());
            }

            /// <summary>
            /// True when every property is default or null, so there is nothing to send.
            /// </summary>
            public bool Skip()
            {
                return getJson(false) == "{}";
            }
            public override string ToString()
            {
                return getJson(IsNew);
            }
            /// <summary>
            /// Reads and writes TimeSpan values as ISO 8601 duration strings through XmlConvert, so
            /// 2 hours is "PT2H". A non-string token reads as null. MinValue is written as zero,
            /// undoing GetSpan's substitution.
            /// </summary>
            public class TimespanConverter : JsonConverter
            {
                public override bool CanConvert(Type objectType)
                {
                    return objectType == typeof(TimeSpan);
                }
                public override bool CanRead
                {
                    get { return true; }
                }

                public override bool CanWrite
                {
                    get { return true; }
                }

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    if (objectType != typeof(TimeSpan)) throw new ArgumentException();
                    string s = reader.Value as string;
                    if (s == null) return null;
                    return XmlConvert.ToTimeSpan(s);
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    TimeSpan ts = (TimeSpan)value;
                    if (ts == TimeSpan.MinValue) ts = TimeSpan.Zero;
                    writer.WriteValue(XmlConvert.ToString(ts));
                }
            }
        }

        /// <summary>
        /// Collections read with the same settings as ClientObject. Each subclass parses its own
        /// response in Update.
        /// </summary>
        public abstract class ClientCollection
        {
            internal static JsonSerializerSettings js { get { return ClientObject.js; } }
            [JsonProperty]
            public Deferred __deferred { get; set; }
            public abstract void Update(string json);
        }

        /// <summary>
        /// Holds the id, uri and type from a response's __metadata block. SetEndpoint reads the
        /// uri.
        /// </summary>
        public class Metadata
        {
            public string id { get; set; }
            public string uri { get; set; }
            public string type { get; set; }
        }
        /// <summary>
        /// The uri that ProjectGetItem and ProjectGetItems request to load a related object or
        /// collection.
        /// </summary>
        public class Deferred
        {
            public string uri { get; set; }
        }

        #endregion
    }
}
