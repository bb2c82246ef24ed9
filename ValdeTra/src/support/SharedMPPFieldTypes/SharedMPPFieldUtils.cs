using System;
using Newtonsoft.Json.Linq;
using ValdeTra.Mpp;

namespace ValdeTra.support.SharedMPPFieldTypes
{
    /// <summary>
    /// Turns field values into the plain values sent between collaborating clients, and back.
    /// </summary>
    public static class SharedMPPFieldUtils
    {
        /// <summary>
        /// The plain value of a field value: SDuration and SWork for durations and work, the
        /// DateTime, bool or decimal of dates, flags, costs, numbers and percentages. Null for
        /// null and for values that have no plain form (the caller then sends their text).
        /// </summary>
        public static object GetSharedObject(object value)
        {
            if (value is MPPDuration) return new SDuration((MPPDuration)value);
            if (value is MPPWork) return new SWork((MPPWork)value);
            if (value is MPPDate) return ((MPPDate)value).Date;
            if (value is MPPBool) return ((MPPBool)value).Bool;
            if (value is MPPCost) return ((MPPCost)value).Cost;
            if (value is MPPNumber) return ((MPPNumber)value).Number;
            if (value is MPPPercent) return ((MPPPercent)value).Percent;
            if (value is string || value is int) return value;
            return null;
        }

        /// <summary>
        /// The field value of task field fieldType from its plain value, as received (after JSON,
        /// SDuration and SWork come as objects and numbers as long or double). A date comes back as it
        /// came (a DateTime or its text). Null when the plain value does not fit the field's type; the caller then
        /// reads the field from text.
        /// </summary>
        public static object GetMPPObject(MPPFile file, object value, int fieldType, bool isTask)
        {
            if (value == null || !isTask)
                return null;
            switch (GetFieldType.Task(fieldType))
            {
                case MPPFieldType.DURATION:
                    var duration = value as SDuration ?? (value as JObject)?.ToObject<SDuration>();
                    return duration?.GetMPPDuration(file);
                case MPPFieldType.WORK:
                    var work = value as SWork ?? (value as JObject)?.ToObject<SWork>();
                    return work?.GetMPPWork(file);
                case MPPFieldType.DATE:
                    return value;
                case MPPFieldType.BOOLEAN:
                    return value is bool ? new MPPBool(file, (bool)value) : null;
                case MPPFieldType.CURRENCY:
                    return IsNumber(value) ? new MPPCost(file, Convert.ToDecimal(value)) : null;
                case MPPFieldType.NUMBER:
                    return IsNumber(value) ? new MPPNumber(file, Convert.ToDecimal(value)) : null;
                case MPPFieldType.PERCENTAGE:
                    return IsNumber(value) ? new MPPPercent(file, Convert.ToDecimal(value)) : null;
                case MPPFieldType.STRING:
                    return value as string;
                case MPPFieldType.INTEGER:
                    return IsNumber(value) ? (object)Convert.ToInt32(value) : null;
                default:
                    return null;
            }
        }

        private static bool IsNumber(object value)
        {
            return value is decimal || value is double || value is long || value is int || value is float;
        }
    }
}
