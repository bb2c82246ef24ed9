using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A choice field (constraint type, task type, task mode ...). It reads the text shown for a
    /// choice, the choice's enum name or its number, in any case; other text leaves the first
    /// choice with correct false. It prints the text shown for the choice.
    /// </summary>
    public abstract class MPPChoiceField<T> : MPPField where T : struct, Enum
    {
        private readonly string[] m_names;
        protected T m_value;

        protected MPPChoiceField(string[] names, T value)
        {
            m_names = names;
            m_value = value;
        }

        protected MPPChoiceField(string[] names, string text)
        {
            m_names = names;
            text = (text ?? "").Trim();
            int index = Array.FindIndex(names, n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
                m_value = (T)Enum.ToObject(typeof(T), index);
            else
                correct = Enum.TryParse(text, true, out m_value) && Enum.IsDefined(typeof(T), m_value);
        }

        public override string ToString()
        {
            return m_names[Convert.ToInt32(m_value)];
        }

        /// <summary>The choice's name as the language shows it (the English name when it has none).</summary>
        public string ToString(Lang lang)
        {
            return ToString();
        }
    }

    /// <summary>A task's constraint type.</summary>
    public class MPPConstraintType : MPPChoiceField<ConstraintTypeEnum>
    {
        private static readonly string[] Names =
        {
            "As Soon As Possible", "As Late As Possible", "Must Start On", "Must Finish On",
            "Start No Earlier Than", "Start No Later Than", "Finish No Earlier Than", "Finish No Later Than"
        };

        public MPPConstraintType(MPPFile _file, int _type) : base(Names, (ConstraintTypeEnum)_type) { }
        public MPPConstraintType(MPPFile _file, ConstraintTypeEnum _type) : base(Names, _type) { }
        public MPPConstraintType(MPPFile _file, string _type) : base(Names, _type) { }

        public ConstraintTypeEnum Type { get { return m_value; } set { m_value = value; } }
    }

    /// <summary>A task's type: fixed units, fixed duration or fixed work.</summary>
    public class MPPTaskType : MPPChoiceField<MPPTaskTypeEnum>
    {
        private static readonly string[] Names = { "Fixed Units", "Fixed Duration", "Fixed Work" };

        public MPPTaskType(MPPFile _file, int _type) : base(Names, (MPPTaskTypeEnum)_type) { }
        public MPPTaskType(MPPFile _file, MPPTaskTypeEnum _type) : base(Names, _type) { }
        public MPPTaskType(MPPFile _file, string _type) : base(Names, _type) { }

        public MPPTaskTypeEnum TaskType { get { return m_value; } set { m_value = value; } }
    }

    /// <summary>A task's scheduling mode.</summary>
    public class MPPTaskMode : MPPChoiceField<MPPTaskModeEnum>
    {
        private static readonly string[] Names = { "Auto Scheduled", "Manually Scheduled" };

        public MPPTaskMode(MPPFile _file, MPPTaskModeEnum _mode) : base(Names, _mode) { }
        public MPPTaskMode(MPPFile _file, string _mode) : base(Names, _mode) { }

        public MPPTaskModeEnum TaskMode { get { return m_value; } set { m_value = value; } }
    }

    /// <summary>A resource's type: material, work or cost.</summary>
    public class MPPResourceType : MPPChoiceField<MPPResourceTypeEnum>
    {
        private static readonly string[] Names = { "Material", "Work", "Cost" };

        public MPPResourceType(MPPFile _file, MPPResourceTypeEnum _type) : base(Names, _type) { }
        public MPPResourceType(MPPFile _file, string _type) : base(Names, _type) { }

        public MPPResourceTypeEnum ResourceType { get { return m_value; } set { m_value = value; } }
    }

    /// <summary>A resource's booking type.</summary>
    public class MPPBookingType : MPPField
    {
        public MPPBookingTypeEnum BookingType { get; set; }

        public MPPBookingType(MPPFile _file, MPPBookingTypeEnum _type)
        {
            BookingType = _type;
        }
    }

    /// <summary>A resource's workgroup messaging.</summary>
    public class MPPWorkgroup : MPPField
    {
        public MPPWorkgroupEnum Workgroup { get; set; }

        public MPPWorkgroup(MPPFile _file, MPPWorkgroupEnum _workgroup)
        {
            Workgroup = _workgroup;
        }
    }

    /// <summary>How a task's earned value is measured.</summary>
    public class MPPEarnedValueMethod : MPPChoiceField<MPPEarnedValueMethodEnum>
    {
        private static readonly string[] Names = { "% Complete", "Physical % Complete" };

        public MPPEarnedValueMethod(MPPFile _file, MPPEarnedValueMethodEnum _method) : base(Names, _method) { }
        public MPPEarnedValueMethod(MPPFile _file, string _method) : base(Names, _method) { }

        public MPPEarnedValueMethodEnum EarnedValueMethod { get { return m_value; } set { m_value = value; } }
    }

    /// <summary>
    /// A task's status (complete, on schedule, late, future task). It converts to and from its
    /// number, so it can be kept as a number where a model stores one.
    /// </summary>
    public struct MPPStatusTypeEnum
    {
        public const int COMPLETE = 0;
        public const int ON_SCHEDULE = 1;
        public const int LATE = 2;
        public const int FUTURE_TASK = 3;

        private readonly int m_value;

        private MPPStatusTypeEnum(int value)
        {
            m_value = value;
        }

        public static implicit operator MPPStatusTypeEnum(int value)
        {
            return new MPPStatusTypeEnum(value);
        }

        public static implicit operator int(MPPStatusTypeEnum status)
        {
            return status.m_value;
        }
    }

    /// <summary>A task's status field.</summary>
    public class MPPStatus : MPPField
    {
        public MPPStatusTypeEnum StatusType { get; set; }
    }
}
