using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Base of the typed field values (numbers, percentages, units, durations, work, costs, dates,
    /// flags). A value parsed from text records whether the text could be read (correct) and
    /// whether the value lies in the field's range (inrange).
    /// </summary>
    public abstract class MPPField
    {
        public bool correct = true;
        public bool inrange = true;

        /// <summary>
        /// Builds the value of field fieldType of a task or resource from its text, by the field's
        /// value type. Texts, untyped fields and fields of other items come back as the string itself. With
        /// emptyAsNull, an empty text gives null instead of a value.
        /// </summary>
        public static object CreateField(MPPFile file, ClassType classType, int fieldType, string value, bool emptyAsNull)
        {
            if (emptyAsNull && string.IsNullOrEmpty(value))
                return null;

            MPPFieldType type = classType == ClassType.Task ? GetFieldType.Task(fieldType)
                : classType == ClassType.Resource ? GetFieldType.Resource(fieldType) : MPPFieldType.STRING;
            switch (type)
            {
                case MPPFieldType.NUMBER:
                    decimal number;
                    if (!decimal.TryParse(value, out number))
                        return new MPPNumber(file, 0m) { correct = false };
                    return new MPPNumber(file, number);
                case MPPFieldType.PERCENTAGE:
                    return new MPPPercent(file, value);
                case MPPFieldType.UNITS:
                    return new MPPUnits(file, value);
                case MPPFieldType.CURRENCY:
                    return new MPPCost(file, value);
                case MPPFieldType.DURATION:
                    return new MPPDuration(file, value);
                case MPPFieldType.WORK:
                    return new MPPWork(file, value);
                case MPPFieldType.DATE:
                    DateTime date;
                    if (!DateTime.TryParse(value, out date))
                        return new MPPDate(file, DateTime.MinValue) { correct = false };
                    return new MPPDate(file, date);
                case MPPFieldType.BOOLEAN:
                    return new MPPBool(file, value);
                case MPPFieldType.TEXT_LIST:
                    return new MPPTextList(file, value);
                case MPPFieldType.INTEGER:
                    int integer;
                    if (!int.TryParse(value, out integer))
                        return null;
                    return integer;
                default:
                    return value;
            }
        }
    }
}
