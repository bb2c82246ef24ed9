/*
 * Builds the printable reports for one MPP file and looks them up by localized name or by
 * ReportsStandardEnum value. The constructor stores the parent file and print settings, writes the
 * language into the static Global fields, and fills two Hashtables that map each report's
 * localized name to its enum value and back. Init builds a fixed batch of reports. The two
 * GetReport overloads build one report on request: a name is turned into an enum value, and the
 * enum value picks an Add_*_Report builder. Each builder assembles a definition, detail flags and
 * a Sort, creates the report against the shared parent file and settings, appends it to
 * ReportsList and returns it. GetFilterForReport then resolves a SimpleReport's filter name to a
 * Filter object in a given file.
 */
using System;
using ValdeTra.Mpp;
using ValdeTra.Support.Collections;
using Velvario.Print;
using WorkingDays = PrileFen.WorkingDays;

namespace CylaNex
{
	/// <summary>
	/// Holds three pieces of state for every report it builds: the parent file, one shared print
	/// settings instance, and ReportsList. Nothing in this class removes entries from ReportsList,
	/// so it only grows while the object lives.
	/// </summary>
	public class HReports
	{
		// Private
		
		private ArrayList m_ReportsList;
		private MPPFile m_ParentFile;
		/// <summary>
		/// The one settings instance handed to every report built here. The constructor sets its
		/// Borders to None before any report exists, so every report sees that value.
		/// </summary>
		private AdvancedPrintSettings m_ReportsPrintSettings;
		
		// Public
		
		public Hashtable ReportsNames;
		/// <summary>
		/// Reverse of ReportsNames, mapping an enum value to its localized name. After
		/// InitAssociations it holds 30 entries: 26 standard reports, RiskOverview and three risk
		/// reports. Those three risk reports share their names with standard ones, so this map is
		/// not one-to-one.
		/// </summary>
		public Hashtable ReportsKeys;
		
		/// <summary>
		/// Returns the live ArrayList, not a copy, so a caller that changes it changes the list
		/// that later Add_*_Report calls append to.
		/// </summary>
		public ArrayList ReportsList
		{
			get {return m_ReportsList;}
		}
		
		public MPPFile ParentFile
		{
			get {return m_ParentFile;}
		}
		
		// We make a global reference to the passed in MPP File, so that it stays around
		// after the calling code is done with it.
		public HReports(MPPFile _parent, AdvancedPrintSettings _APS, Lang _lang) 
		{
			// Static reference to the language
			Global.lang = _lang;
			
			// Sets the global string associated with the language
			Global.Language = _lang.ShortLanguage;
			
			// The constructor accepts a null parent file. Init then builds nothing, but GetReport
			// still calls builders that dereference it.
			m_ParentFile = _parent;
			// The settings instance is kept and then modified in the next statement. The Borders
			// value it ends up with is the one every report receives.
			m_ReportsPrintSettings = _APS;
			// We will draw our own borders for reports
			m_ReportsPrintSettings.Borders = BordersType.None;
			
			// The list and both tables must exist before InitAssociations runs, because that
			// method adds to both tables straight away.
			m_ReportsList = new ArrayList();
			
			ReportsNames = new Hashtable();
			ReportsKeys = new Hashtable();
			
			// Runs last because it reads Global.lang, set at the top of the constructor. Global is
			// static, so a later HReports built with another Lang changes the names used by any
			// instance from then on.
			InitAssociations();
		}
		
		/// <summary>
		/// Fills both tables with localized names read from Global.lang. Hashtable.Add throws
		/// ArgumentException on a key that already exists. A second call therefore throws at the
		/// first ReportsNames.Add, and two reports whose names translate to the same text throw
		/// during the first call. The tables only stay consistent if this runs once, on empty
		/// tables.
		/// </summary>
		public void InitAssociations()
		{
			// Every pair below adds the same string both ways, so ReportsNames[ReportsKeys[e]] ==
			// e holds for each standard report e.
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_BudgetReport"].ToString(),ReportsStandardEnum.BudgetReport);
			ReportsKeys.Add(ReportsStandardEnum.BudgetReport,Global.lang.HPVDictionary["kFRMRep_BudgetReport"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_CashFlow"].ToString(),ReportsStandardEnum.CashFlow);
			ReportsKeys.Add(ReportsStandardEnum.CashFlow,Global.lang.HPVDictionary["kFRMRep_CashFlow"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_CompletedTasks"].ToString(),ReportsStandardEnum.CompletedTasks);
			ReportsKeys.Add(ReportsStandardEnum.CompletedTasks,Global.lang.HPVDictionary["kFRMRep_CompletedTasks"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_CriticalTasks"].ToString(),ReportsStandardEnum.CriticalTasks);
			ReportsKeys.Add(ReportsStandardEnum.CriticalTasks,Global.lang.HPVDictionary["kFRMRep_CriticalTasks"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_EarnedValue"].ToString(),ReportsStandardEnum.EarnedValue);
			ReportsKeys.Add(ReportsStandardEnum.EarnedValue,Global.lang.HPVDictionary["kFRMRep_EarnedValue"].ToString());
			
			// A trailing space is appended as a char to the Milestones name. Add_Milestones_Report
			// builds rDef.Name the same way, so a report's own Name stays a key here. Keep the two
			// in step, or a lookup by the report's name returns null.
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_Milestones"].ToString() + ' ',ReportsStandardEnum.Milestones);
			ReportsKeys.Add(ReportsStandardEnum.Milestones,Global.lang.HPVDictionary["kFRMRep_Milestones"].ToString() + ' ');

			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_OverallocatedResource"].ToString(),ReportsStandardEnum.OverallocatedResource);
			ReportsKeys.Add(ReportsStandardEnum.OverallocatedResource,Global.lang.HPVDictionary["kFRMRep_OverallocatedResource"].ToString());

			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_OverbudgetResources"].ToString(),ReportsStandardEnum.OverbudgetResources);
			ReportsKeys.Add(ReportsStandardEnum.OverbudgetResources,Global.lang.HPVDictionary["kFRMRep_OverbudgetResources"].ToString());

			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_OverbudgetTasks"].ToString(),ReportsStandardEnum.OverbudgetTasks);
			ReportsKeys.Add(ReportsStandardEnum.OverbudgetTasks,Global.lang.HPVDictionary["kFRMRep_OverbudgetTasks"].ToString());
	
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_WorkingDays"].ToString(),ReportsStandardEnum.WorkingDays);
			ReportsKeys.Add(ReportsStandardEnum.WorkingDays,Global.lang.HPVDictionary["kFRMRep_WorkingDays"].ToString());

			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_ProjectSummary"].ToString(),ReportsStandardEnum.ProjectSummary);
			ReportsKeys.Add(ReportsStandardEnum.ProjectSummary,Global.lang.HPVDictionary["kFRMRep_ProjectSummary"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_Resource"].ToString(),ReportsStandardEnum.Resource);
			ReportsKeys.Add(ReportsStandardEnum.Resource,Global.lang.HPVDictionary["kFRMRep_Resource"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_ResourceMaterial"].ToString(),ReportsStandardEnum.ResourceMaterial);
			ReportsKeys.Add(ReportsStandardEnum.ResourceMaterial,Global.lang.HPVDictionary["kFRMRep_ResourceMaterial"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_ResourceWork"].ToString(),ReportsStandardEnum.ResourceWork);
			ReportsKeys.Add(ReportsStandardEnum.ResourceWork,Global.lang.HPVDictionary["kFRMRep_ResourceWork"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_ResourceUsage"].ToString(),ReportsStandardEnum.ResourceUsage);
			ReportsKeys.Add(ReportsStandardEnum.ResourceUsage,Global.lang.HPVDictionary["kFRMRep_ResourceUsage"].ToString());

			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_ShouldHaveStartedTasks"].ToString(),ReportsStandardEnum.ShouldHaveStartedTasks);
			ReportsKeys.Add(ReportsStandardEnum.ShouldHaveStartedTasks,Global.lang.HPVDictionary["kFRMRep_ShouldHaveStartedTasks"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_SlippingTasks"].ToString(),ReportsStandardEnum.SlippingTasks);
			ReportsKeys.Add(ReportsStandardEnum.SlippingTasks,Global.lang.HPVDictionary["kFRMRep_SlippingTasks"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_Task"].ToString(),ReportsStandardEnum.Task);
			ReportsKeys.Add(ReportsStandardEnum.Task,Global.lang.HPVDictionary["kFRMRep_Task"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_TaskUsage"].ToString(),ReportsStandardEnum.TaskUsage);
			ReportsKeys.Add(ReportsStandardEnum.TaskUsage,Global.lang.HPVDictionary["kFRMRep_TaskUsage"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_TasksInProgress"].ToString(),ReportsStandardEnum.TasksInProgress);
			ReportsKeys.Add(ReportsStandardEnum.TasksInProgress,Global.lang.HPVDictionary["kFRMRep_TasksInProgress"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_TasksStartingSoon"].ToString(),ReportsStandardEnum.TasksStartingSoon);
			ReportsKeys.Add(ReportsStandardEnum.TasksStartingSoon,Global.lang.HPVDictionary["kFRMRep_TasksStartingSoon"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_ToDoList"].ToString(),ReportsStandardEnum.ToDoList);
			ReportsKeys.Add(ReportsStandardEnum.ToDoList,Global.lang.HPVDictionary["kFRMRep_ToDoList"].ToString());

			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_TopLevelTasks"].ToString(),ReportsStandardEnum.TopLevelTasks);
			ReportsKeys.Add(ReportsStandardEnum.TopLevelTasks,Global.lang.HPVDictionary["kFRMRep_TopLevelTasks"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_UnstartedTasks"].ToString(),ReportsStandardEnum.UnstartedTasks);
			ReportsKeys.Add(ReportsStandardEnum.UnstartedTasks,Global.lang.HPVDictionary["kFRMRep_UnstartedTasks"].ToString());

			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_WhoDoesWhat"].ToString(),ReportsStandardEnum.WhoDoesWhat);
			ReportsKeys.Add(ReportsStandardEnum.WhoDoesWhat,Global.lang.HPVDictionary["kFRMRep_WhoDoesWhat"].ToString());
			
			ReportsNames.Add(Global.lang.HPVDictionary["kFRMRep_WhoDoesWhatWhen"].ToString(),ReportsStandardEnum.WhoDoesWhatWhen);
			ReportsKeys.Add(ReportsStandardEnum.WhoDoesWhatWhen,Global.lang.HPVDictionary["kFRMRep_WhoDoesWhatWhen"].ToString());
			
			// RiskUnstarted, RiskShouldHaveStarted and RiskCompleted use the same keys as
			// UnstartedTasks, ShouldHaveStartedTasks and CompletedTasks: a name already taken keeps
			// its standard report.
			ReportsNames.Add(Global.lang.ValueForKey("kFRMReports_Overview"),ReportsStandardEnum.RiskOverview);
			// Unlike the three risk names below, this Add is unguarded. If the overview name
			// equals any standard report name, the constructor throws ArgumentException.
			ReportsKeys.Add(ReportsStandardEnum.RiskOverview,Global.lang.ValueForKey("kFRMReports_Overview"));
			
			// When the name is already present, RiskUnstarted gets no name entry.
			// GetReport(string) then keeps building the standard unstarted report, and the risk
			// version can only be built through GetReport(ReportsStandardEnum).
			if (!ReportsNames.ContainsKey(Global.lang.ValueForKey("kFRMRep_UnstartedTasks")))
				ReportsNames.Add(Global.lang.ValueForKey("kFRMRep_UnstartedTasks"),ReportsStandardEnum.RiskUnstarted);
			// Added unconditionally because the enum key is always new. ReportsKeys[RiskUnstarted]
			// can therefore hold the same text as ReportsKeys[UnstartedTasks].
			ReportsKeys.Add(ReportsStandardEnum.RiskUnstarted, Global.lang.ValueForKey("kFRMRep_UnstartedTasks"));
			
			if (!ReportsNames.ContainsKey(Global.lang.ValueForKey("kFRMRep_ShouldHaveStartedTasks")))
				ReportsNames.Add(Global.lang.ValueForKey("kFRMRep_ShouldHaveStartedTasks"),ReportsStandardEnum.RiskShouldHaveStarted);
			// Same rule as above. ReportsKeys gains RiskShouldHaveStarted even when its name stays
			// mapped to ShouldHaveStartedTasks in ReportsNames.
			ReportsKeys.Add(ReportsStandardEnum.RiskShouldHaveStarted, Global.lang.ValueForKey("kFRMRep_ShouldHaveStartedTasks"));
			
			if (!ReportsNames.ContainsKey(Global.lang.ValueForKey("kFRMRep_CompletedTasks")))
				ReportsNames.Add(Global.lang.ValueForKey("kFRMRep_CompletedTasks"),ReportsStandardEnum.RiskCompleted);
			// Same rule for RiskCompleted, which shares its name text with CompletedTasks whenever
			// both dictionary lookups return the same string.
			ReportsKeys.Add(ReportsStandardEnum.RiskCompleted, Global.lang.ValueForKey("kFRMRep_CompletedTasks"));
		}
		
		// Report Initializations
		// The Add*() functions initialize reports and store them in the ReportsList
		
		public void Init()
		{
			// With no parent file, Init adds nothing and returns quietly. Otherwise it builds 20
			// reports in the order listed. CashFlow, TaskUsage, ResourceUsage, TopLevelTasks,
			// WhoDoesWhat, WhoDoesWhatWhen and the four risk reports are not in this batch, and in
			// this class only GetReport builds them. Calling Init twice, or Init followed by
			// GetReport for a report in this batch, leaves duplicate report objects in
			// ReportsList.
			if (m_ParentFile != null)
			{	
				Add_BudgetReport_Report();
				Add_CompletedTasks_Report();
				Add_CriticalTasks_Report();
				Add_EarnedValue_Report();
				Add_Milestones_Report();
				Add_OverallocatedResources_Report();
				Add_OverbudgetResources_Report();
				Add_OverbudgetTasks_Report();
				Add_Resource_Report();
				Add_ResourceMaterial_Report();
				Add_ResourceWork_Report();
				Add_ShouldHaveStartedTasks_Report();
				Add_SlippingTasks_Report();
				Add_Task_Report();
				Add_TasksInProgress_Report();
				Add_TasksStartingSoon_Report();
				Add_ToDoList_Report();
				Add_UnstartedTasks_Report();
				Add_WorkingDays_Report();
				Add_ProjectSummary_Report();
			}
		}
		
		/// <summary>
		/// Translates a display name into an enum value and delegates to the enum overload. A name
		/// missing from ReportsNames returns null and builds nothing. For example, the Milestones
		/// text without its trailing space returns null. A null name makes Hashtable.ContainsKey
		/// throw ArgumentNullException.
		/// </summary>
		public ReportBase GetReport(string _ReportName)
		{
			ReportBase r = null;
			if (ReportsNames.ContainsKey(_ReportName))
			{
				// The Hashtable stores the enum boxed as object, so the cast unboxes it. It cannot
				// fail, because InitAssociations only stores ReportsStandardEnum values here.
				ReportsStandardEnum re = (ReportsStandardEnum ) ReportsNames[_ReportName];
				r = GetReport(re);
			}
			return r;
		}
		
		/// <summary>
		/// This is not a cache: every call runs a builder, which creates a new report and appends
		/// it to ReportsList. Asking for TaskUsage twice gives two different objects and two new
		/// list entries. A null result means nothing was added.
		/// </summary>
		public ReportBase GetReport(ReportsStandardEnum _ReportType)
		{
			ReportBase tRep = null;
			
			if (tRep == null)
			{
				switch (_ReportType)
				{
						// BaseCalendar, Crosstab, ResourceUsageMaterial and ResourceUsageWork have
						// no builder. They fall through with tRep still null, as does any value
						// not listed and reaching default.
						case ReportsStandardEnum.BaseCalendar: break;
						case ReportsStandardEnum.BudgetReport: tRep = Add_BudgetReport_Report(); break;
						// CashFlow, TaskUsage, ResourceUsage, ProjectSummary, WorkingDays and
						// WhoDoesWhatWhen read m_ParentFile.ProjectHeader.Company. With a null
						// parent file they throw NullReferenceException, even though Init guards
						// against that case.
						case ReportsStandardEnum.CashFlow: tRep = Add_CashFlow_Report(); break;
						case ReportsStandardEnum.CompletedTasks: tRep = Add_CompletedTasks_Report(); break;
						case ReportsStandardEnum.CriticalTasks: tRep = Add_CriticalTasks_Report(); break;
						case ReportsStandardEnum.Crosstab: break;
						case ReportsStandardEnum.EarnedValue: tRep = Add_EarnedValue_Report(); break;
						case ReportsStandardEnum.Milestones : tRep = Add_Milestones_Report(); break;
						case ReportsStandardEnum.OverallocatedResource: tRep = Add_OverallocatedResources_Report(); break;
						case ReportsStandardEnum.OverbudgetResources: tRep = Add_OverbudgetResources_Report(); break;
						case ReportsStandardEnum.OverbudgetTasks: tRep = Add_OverbudgetTasks_Report(); break;
						case ReportsStandardEnum.ProjectSummary: tRep = Add_ProjectSummary_Report(); break;
						case ReportsStandardEnum.WorkingDays: tRep = Add_WorkingDays_Report(); break;
						case ReportsStandardEnum.Resource: tRep = Add_Resource_Report(); break;
						case ReportsStandardEnum.ResourceMaterial: tRep = Add_ResourceMaterial_Report(); break;
						case ReportsStandardEnum.ResourceWork: tRep = Add_ResourceWork_Report(); break;
						case ReportsStandardEnum.ResourceUsage: tRep = Add_ResourceUsage_Report(); break;
						case ReportsStandardEnum.ResourceUsageMaterial: break;
						case ReportsStandardEnum.ResourceUsageWork: break;
						case ReportsStandardEnum.ShouldHaveStartedTasks: tRep = Add_ShouldHaveStartedTasks_Report();break;
						case ReportsStandardEnum.SlippingTasks: tRep = Add_SlippingTasks_Report(); break;
						case ReportsStandardEnum.Task: tRep = Add_Task_Report(); break;
						case ReportsStandardEnum.TasksInProgress: tRep = Add_TasksInProgress_Report(); break;
						case ReportsStandardEnum.TasksStartingSoon: tRep = Add_TasksStartingSoon_Report(); break;
						case ReportsStandardEnum.TaskUsage: tRep = Add_TaskUsage_Report(); break;
						case ReportsStandardEnum.ToDoList: tRep = Add_ToDoList_Report(); break;
						case ReportsStandardEnum.TopLevelTasks: tRep = Add_TopLevelTasks_Report(); break;
						case ReportsStandardEnum.UnstartedTasks: tRep = Add_UnstartedTasks_Report(); break;
						case ReportsStandardEnum.WhoDoesWhat: tRep = Add_WhoDoesWhat_Report(); break;
						case ReportsStandardEnum.WhoDoesWhatWhen: tRep = Add_WhoDoesWhatWhen_Report(); break;
						
						// The four risk builders read ParentFile.RiskManagement.RiskFieldId. They
						// also throw NullReferenceException when the parent file is null.
						case ReportsStandardEnum.RiskOverview: tRep = Add_RiskOverview_Report(); break;
						case ReportsStandardEnum.RiskUnstarted: tRep = Add_RiskUnstarted_Report();break;
						case ReportsStandardEnum.RiskShouldHaveStarted: tRep = Add_RiskShouldHaveStarted_Report();break;
						case ReportsStandardEnum.RiskCompleted: tRep = Add_RiskCompleted_Report();break;
						default: break;
				}
			}
			
			return tRep;
		}
		
		/// <summary>
		/// The pattern shared by every SimpleReport builder below. The definition holds the name, a
		/// period with Count 1, and a table and filter given by localized name rather than by
		/// object. The detail flags choose the extra rows, and a Sort supplies three criteria slots
		/// with a direction each. Here slot 1 sorts descending and ShowTotals is on.
		/// GetFilterForReport later resolves the filter name against a file's filters.
		/// </summary>
		public ReportBase Add_BudgetReport_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_BudgetReport"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Cost"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_AllTasks"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			// ShowTotals is true only here and in EarnedValue, OverallocatedResources,
			// OverbudgetResources and OverbudgetTasks.
			rDet.ShowTotals = true;
			
			// The criteria values are passed to Sort unchanged. Slots 2 and 3 get 65535 here, as
			// they do in most builders that fill fewer than three slots.
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 5;
			ts.Sort_Criteria_1_Ascending = false;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			// No ClassType argument is passed here, unlike the resource builders.
			// GetFilterForReport compares a filter's Type to ReportClassType, so this argument
			// decides which of two same-named filters a report matches.
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Usage, summary, working-day, cash-flow and WhoDoesWhatWhen builders use a smaller
		/// definition that holds only a name and the project's company, taken from the parent file
		/// header. This one is built only through GetReport.
		/// </summary>
		public ReportBase Add_TaskUsage_Report()
		{
			UsageReport.rpDefinition rDef = new UsageReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_TaskUsage"].ToString();
			rDef.Company = m_ParentFile.ProjectHeader.Company;
			
			UsageReport tRep = new UsageReport(m_ParentFile, m_ReportsPrintSettings,rDef);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		public ReportBase Add_ResourceUsage_Report()
		{
			UsageReport.rpDefinition rDef = new UsageReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_ResourceUsage"].ToString();
			rDef.Company = m_ParentFile.ProjectHeader.Company;
			
			// Differs from the task usage builder only in its name and in passing
			// ClassType.Resource.
			UsageReport tRep = new UsageReport(m_ParentFile, m_ReportsPrintSettings, rDef,ClassType.Resource);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// One of the two month-period reports. Sorting by 35, then 23, both ascending, is also
		/// used by Milestones, ShouldHaveStartedTasks, TasksInProgress, TasksStartingSoon and
		/// UnstartedTasks. The risk builders also use it, in slots 2 and 3.
		/// </summary>
		public ReportBase Add_CompletedTasks_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_CompletedTasks"].ToString();
			rDef.Period = rpDurationEnum.rpdMonths;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Summary"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_CompletedTasks"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 35;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 23;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Shows summary tasks and adds notes and successors as details.
		/// </summary>
		public ReportBase Add_CriticalTasks_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_CriticalTasks"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_Critical"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = true;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = true;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 23;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			// KeepOutlineStructure is true only here and in EarnedValue, OverallocatedResources,
			// Task and TopLevelTasks.
			ts.KeepOutlineStructure = true;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Uses the same sort as Task and CriticalTasks, with totals switched on.
		/// </summary>
		public ReportBase Add_EarnedValue_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_EarnedValue"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Earned_Value"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_AllTasks"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = true;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 23;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = true;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// The only builder whose name is not the bare dictionary value.
		/// </summary>
		public ReportBase Add_Milestones_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			// The trailing space must match the Milestones entry added to both tables in
			// InitAssociations.
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_Milestones"].ToString() + ' ' ;
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_Milestones"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = true;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 35;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 23;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// A resource-class report: ClassType.Resource is passed to the constructor, and the
		/// assignment schedule is shown as details with totals on.
		/// </summary>
		public ReportBase Add_OverallocatedResources_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_OverallocatedResource"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Usage"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_OverallocatedResources"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = true;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = true;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 1;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = true;
			
			// Passing ClassType.Resource makes GetFilterForReport look for a resource-type filter
			// with this name.
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts,ClassType.Resource);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Uses the same filter name as OverbudgetTasks but passes ClassType.Resource. For a file
		/// with a task filter and a resource filter both named by that text, GetFilterForReport
		/// returns the resource one for this report and the task one for OverbudgetTasks.
		/// </summary>
		public ReportBase Add_OverbudgetResources_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_OverbudgetResources"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Cost"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_CostOverbudget"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = true;
			
			Sort ts = new Sort();
			// One of three builders that sort slot 1 descending, with BudgetReport and
			// OverbudgetTasks, each using a different criterion.
			ts.Sort_Criteria_1 = 24;
			ts.Sort_Criteria_1_Ascending = false;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts,ClassType.Resource);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// The task-class counterpart of OverbudgetResources, with the same cost table, filter name
		/// and totals, but a different first sort criterion.
		/// </summary>
		public ReportBase Add_OverbudgetTasks_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_OverbudgetTasks"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Cost"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_CostOverbudget"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = true;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 9;
			ts.Sort_Criteria_1_Ascending = false;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// ArrFonts is set to a new empty list, so the report starts with no font entries.
		/// </summary>
		public ReportBase Add_ProjectSummary_Report()
		{
			SummaryReport.rpDefinition rDef = new SummaryReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_ProjectSummary"].ToString();
			rDef.Company = m_ParentFile.ProjectHeader.Company;
			rDef.ArrFonts = new ArrayList();
			
			SummaryReport tRep = new SummaryReport(m_ParentFile, m_ReportsPrintSettings, rDef);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// The definition type is written with its full namespace, while the report class on the
		/// next statement is named through the WorkingDays alias declared among the usings.
		/// </summary>
		public ReportBase Add_WorkingDays_Report()
		{
			PrileFen.WorkingDays.rpDefinition rDef = new PrileFen.WorkingDays.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_WorkingDays"].ToString();
			rDef.Company = m_ParentFile.ProjectHeader.Company;
			
			WorkingDays tRep = new WorkingDays(m_ParentFile, m_ReportsPrintSettings, rDef);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Resource, ResourceMaterial, ResourceWork and WhoDoesWhat all pass ClassType.Resource and
		/// sort by 0 ascending. They differ in table, filter and detail flags.
		/// </summary>
		public ReportBase Add_Resource_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_Resource"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_AllResources"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 0;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts, ClassType.Resource);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Pairs a material-resource table with a material-resource filter, both looked up by
		/// localized name.
		/// </summary>
		public ReportBase Add_ResourceMaterial_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_ResourceMaterial"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry_Material_Resources"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_ResourcesMaterial"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 0;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts,ClassType.Resource);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Adds notes and the assignment schedule as details, which the plain resource report
		/// leaves out.
		/// </summary>
		public ReportBase Add_ResourceWork_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_ResourceWork"].ToString();
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry_Work_Resources"].ToString();
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_ResourcesWork"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = true;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 0;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts, ClassType.Resource);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Shares the variance table, summary tasks and notes-plus-successors details with
		/// SlippingTasks, but has a second sort criterion.
		/// </summary>
		public ReportBase Add_ShouldHaveStartedTasks_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_ShouldHaveStartedTasks"].ToString(); 
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Variance"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_ShouldStartBy"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = true;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = true;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 35;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 23;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Sorts on a single criterion, 35, leaving slots 2 and 3 at 65535.
		/// </summary>
		public ReportBase Add_SlippingTasks_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_SlippingTasks"].ToString(); 
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Variance"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_SlippingTasks"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = true;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = true;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 35;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Lists all tasks with the entry table. Outline structure is kept and sorting is by 23
		/// only.
		/// </summary>
		public ReportBase Add_Task_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_Task"].ToString(); 
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_AllTasks"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 23;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = true;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// One of the two month-period reports, showing the assignment schedule for tasks that
		/// match the in-progress filter.
		/// </summary>
		public ReportBase Add_TasksInProgress_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_TasksInProgress"].ToString(); 
			rDef.Period = rpDurationEnum.rpdMonths;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_InProgressTasks"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = true;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 35;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 23;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Uses the date-range filter and shows notes and the assignment schedule as details.
		/// </summary>
		public ReportBase Add_TasksStartingSoon_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_TasksStartingSoon"].ToString(); 
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_DateRange"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = true;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 35;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 23;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// The only week-period report. Its filter name is the using-resource filter.
		/// </summary>
		public ReportBase Add_ToDoList_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_ToDoList"].ToString(); 
			rDef.Period = rpDurationEnum.rpdWeeks;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_UsingResource"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 35;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Built only through GetReport. It combines the summary table with shown summary tasks and
		/// kept outline structure.
		/// </summary>
		public ReportBase Add_TopLevelTasks_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_TopLevelTasks"].ToString(); 
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Summary"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_TopLevelTasks"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = true;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 23;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = true;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// The standard unstarted report. GetReport(string) returns it for its name even when
		/// RiskUnstarted has the same text, because InitAssociations keeps the first entry.
		/// </summary>
		public ReportBase Add_UnstartedTasks_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_UnstartedTasks"].ToString(); 
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Entry"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_UnstartedTasks"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = true;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 35;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 23;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// A resource-class report over the usage table with the work-resource filter, showing the
		/// assignment schedule.
		/// </summary>
		public ReportBase Add_WhoDoesWhat_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_WhoDoesWhat"].ToString(); 
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = Global.lang.HPVDictionary["kTable_Usage"].ToString(); 
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_ResourcesWork"].ToString(); 
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = false;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = true;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = 0;
			ts.Sort_Criteria_1_Ascending = true;
			ts.Sort_Criteria_2 = 65535;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 65535;
			ts.Sort_Criteria_3_Ascending = true;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts, ClassType.Resource);
			tRep.Sort = ts;
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Uses its own report class. It passes ClassType.Resource together with the smaller
		/// name-plus-company definition.
		/// </summary>
		public ReportBase Add_WhoDoesWhatWhen_Report()
		{
			PrileFen.WhoDoesWhatWhenReport.rpDefinition rDef = new PrileFen.WhoDoesWhatWhenReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_WhoDoesWhatWhen"].ToString();
			rDef.Company = m_ParentFile.ProjectHeader.Company;
			
			PrileFen.WhoDoesWhatWhenReport tRep = new PrileFen.WhoDoesWhatWhenReport(m_ParentFile, m_ReportsPrintSettings, rDef,ClassType.Resource);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Built only through GetReport. Like the other non-SimpleReport builders, it reads the
		/// company from the parent file header.
		/// </summary>
		public ReportBase Add_CashFlow_Report()
		{
			PrileFen.CashFlowReport.rpDefinition rDef = new PrileFen.CashFlowReport.rpDefinition();
			rDef.Name = Global.lang.HPVDictionary["kFRMRep_CashFlow"].ToString();
			rDef.Company = m_ParentFile.ProjectHeader.Company;
			
			PrileFen.CashFlowReport tRep = new PrileFen.CashFlowReport(m_ParentFile, m_ReportsPrintSettings, rDef);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// The risk builders differ from the standard SimpleReport builders in three ways. Table is
		/// a literal name rather than a dictionary lookup. Slot 1 of the sort comes from the file's
		/// risk field id and sorts descending. And Sort_Criteria_3_Ascending is never assigned, so
		/// it keeps whatever value new Sort() gives it.
		/// </summary>
		public ReportBase Add_RiskOverview_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			// Read with ValueForKey, the same call InitAssociations uses for this entry, so the
			// report's Name matches its key in both tables.
			rDef.Name = Global.lang.ValueForKey("kFRMReports_Overview");
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = "Risk Report Table";
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_AllTasks"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;

			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;

			Sort ts = new Sort();
			// Read through the ParentFile property, which returns m_ParentFile, so a null parent
			// file throws NullReferenceException here.
			ts.Sort_Criteria_1 = ParentFile.RiskManagement.RiskFieldId;
			ts.Sort_Criteria_1_Ascending = false;
			ts.Sort_Criteria_2 = 35;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 23;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Same filter as UnstartedTasks, but with the risk table and sort. Its name text is the
		/// one InitAssociations may leave mapped to the standard report.
		/// </summary>
		public ReportBase Add_RiskUnstarted_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.ValueForKey("kFRMRep_UnstartedTasks");
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = "Risk Report Table";
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_UnstartedTasks"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;

			Sort ts = new Sort();
			ts.Sort_Criteria_1 = ParentFile.RiskManagement.RiskFieldId;
			ts.Sort_Criteria_1_Ascending = false;
			ts.Sort_Criteria_2 = 35;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 23;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);

			return tRep;
		}
		
		/// <summary>
		/// Same filter as CompletedTasks, but over the entire project rather than by month, with
		/// the risk table and sort.
		/// </summary>
		public ReportBase Add_RiskCompleted_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.ValueForKey("kFRMRep_CompletedTasks");
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = "Risk Report Table";
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_CompletedTasks"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;

			Sort ts = new Sort();
			ts.Sort_Criteria_1 = ParentFile.RiskManagement.RiskFieldId;
			ts.Sort_Criteria_1_Ascending = false;
			ts.Sort_Criteria_2 = 35;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 23;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Same filter as ShouldHaveStartedTasks, but without summary tasks or successor details,
		/// and with the risk table and sort.
		/// </summary>
		public ReportBase Add_RiskShouldHaveStarted_Report()
		{
			SimpleReport.rpDefinition rDef = new SimpleReport.rpDefinition();
			rDef.Name = Global.lang.ValueForKey("kFRMRep_ShouldHaveStartedTasks");
			rDef.Period = rpDurationEnum.rpdEntireProject;
			rDef.Count = 1;
			rDef.Table = "Risk Report Table";
			rDef.Filter = Global.lang.HPVDictionary["kFRMFilter_Filters_ShouldStartBy"].ToString();
			rDef.Highlight = false;
			rDef.ShowSummaryTasks = false;
			rDef.GrayBands = false;
			
			SimpleReport.rpDetails rDet = new SimpleReport.rpDetails();
			rDet.TaskNotes = true;
			rDet.TaskObjects = false;
			rDet.TaskPredecessors = false;
			rDet.TaskSuccessors = false;
			rDet.AssignmentNotes = false;
			rDet.AssignmentsSchedule = false;
			rDet.AssignmentCost = false;
			rDet.AssignmentsWork = false;
			rDet.BorderAroundDetails = false;
			rDet.GridlinesBetweenDetails = false;
			rDet.ShowTotals = false;
			
			Sort ts = new Sort();
			ts.Sort_Criteria_1 = ParentFile.RiskManagement.RiskFieldId;
			ts.Sort_Criteria_1_Ascending = false;
			ts.Sort_Criteria_2 = 35;
			ts.Sort_Criteria_2_Ascending = true;
			ts.Sort_Criteria_3 = 23;
			ts.KeepOutlineStructure = false;
			
			SimpleReport tRep = new SimpleReport(m_ParentFile, m_ReportsPrintSettings, rDef, rDet, ts);
			
			m_ReportsList.Add(tRep);
			
			return tRep;
		}
		
		/// <summary>
		/// Static, so it works for any file, not only this instance's parent. It returns the first
		/// filter in mFile.Filters whose name equals the report's Definition.Filter and whose Type
		/// equals the report's ReportClassType, or null when there is none. A null mFile throws
		/// when Filters is read.
		/// </summary>
		public static Filter GetFilterForReport(ReportBase _Report, MPPFile mFile)
		{
			// The as cast gives null both for a null report and for a report that is not a
			// SimpleReport. Either way the method returns null before touching mFile.
			SimpleReport tRpt = _Report as SimpleReport;
			
			if (tRpt == null)
				return null;
			
			foreach(Filter f in mFile.Filters)
			{
				// String == compares ordinally and case-sensitively, so the file's filter name
				// must match the localized text exactly.
				if (f.Name == tRpt.Definition.Filter)
				{
					// Names alone are not enough. With a same-named task filter and resource
					// filter, the report's class type picks between them, and if the name matches
					// but no type does, the loop finishes and returns null.
					if (f.Type == _Report.ReportClassType)
						return f;
				}
			}
			return null;
		}
	}
}
