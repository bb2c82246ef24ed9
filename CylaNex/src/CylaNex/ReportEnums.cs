namespace CylaNex
{
	/// <summary>
	/// Every report the app can name. HReports builds the standard project reports; the others
	/// are listed by the report dialogs' catalogues.
	/// </summary>
	public enum ReportsStandardEnum
	{
		// Standard project reports (HReports)
		BaseCalendar,
		BudgetReport,
		CashFlow,
		CompletedTasks,
		CriticalTasks,
		Crosstab,
		EarnedValue,
		Milestones,
		OverallocatedResource,
		OverbudgetResources,
		OverbudgetTasks,
		ProjectSummary,
		Resource,
		ResourceMaterial,
		ResourceUsage,
		ResourceUsageMaterial,
		ResourceUsageWork,
		ResourceWork,
		ShouldHaveStartedTasks,
		SlippingTasks,
		Task,
		TasksInProgress,
		TasksStartingSoon,
		TaskUsage,
		ToDoList,
		TopLevelTasks,
		UnstartedTasks,
		WhoDoesWhat,
		WhoDoesWhatWhen,
		WorkingDays,
		RiskOverview,
		RiskUnstarted,
		RiskShouldHaveStarted,
		RiskCompleted,

		// Project and contract reports
		CompleteContractItemPonder,
		ContractMonthlyProjections,
		ContractPCIandDI,
		ContractParyStatusSummary,
		ContractProjectBudgetProjections,
		ContractSPIandCI,
		ContractStatusSummary,
		ContractSummary,
		ProjectActualSpendingSummary,
		ProjectBudgetSummary,
		ProjectContractBudgetProjections,
		ProjectDailyProjection,
		ProjectDailyProjectionSummary,
		ProjectLaborOrUnitHourSummary,
		ProjectMonthlyContractProjections,
		ProjectPCIandDI,
		ProjectPCIandDIGraph,
		ProjectPCIandDIVariances,
		ProjectProjectedBudgetSummary,
		ProjectProjectedQuantitySummary,
		ProjectSPIandCPI,
		ProjectSPIandCPIGraph,
		ProjectSPIandCPIVariance,
		ProjectS_Curve_Data,
		ProjectS_Curve_Projection,

		// Product and delivery reports
		Bid,
		Bill,
		CostBreakdown,
		CutList,
		EquipmentList,
		HardwareList,
		InstallationList,
		LaborSummary,
		MaterialList,
		ModelList,
		Order,
		PackingList,
		PricingSummary,
		ProductLabels,
		ProductList,
		ProductRoom,
		ProjectGlass,
		ProjectProductCount,
		ProjectProductDimensions,
		Ratings,
		Schedule,
		ShippingLabels,
		Specification,
		StockAnalysis,
		ThermalEfficiency
	}

	/// <summary>
	/// The report groups the report dialogs and the report menus open.
	/// </summary>
	public enum rpGroups
	{
		Home,
		Projections,
		Finance,
		Status,
		Graphs,
		Overall,
		Item,
		Shipping,
		Delivery,
		Efficiency,
		rpOverview,
		rpCurrentActivities,
		rpCosts,
		rpAssignments,
		rpAssigments = rpAssignments,
		rpWorkload,
		rpLocalStandardReports,
		rpRunningSchedule,
		rpResources
	}

	/// <summary>
	/// The period a simple report is split into.
	/// </summary>
	public enum rpDurationEnum
	{
		rpdEntireProject,
		rpdWeeks,
		rpdMonths
	}

	public enum ReportTypesEnum
	{
		rtSimple,
		rtSummary,
		rtCrosstab
	}

	public enum ReportDestinationEnum
	{
		rdWin,
		rdWeb
	}

	public enum ReportImageEnum
	{
		riSimpleOneLev,
		riSummary,
		riCrossTab
	}

	public enum iOSDevice
	{
		Pad,
		Phone
	}

	public static class HPVDefinitions
	{
		/// <summary>
		/// The kind of field a report column shows; the indicator columns draw images instead of
		/// text.
		/// </summary>
		public enum HPVFields_Enum
		{
			Field,
			IndicatorFlag,
			IndicatorLastPub
		}
	}
}
