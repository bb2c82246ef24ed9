using ValdeTra.Mpp;

namespace ValdeTra.MPPPCL.Mpp
{
    /// <summary>
    /// Applies what the Resource Information dialog shows to the resource: each value that
    /// differs from the resource's is written.
    /// </summary>
    public class ResourceInfoHelper
    {
        /// <summary>The dialog's values; Type is the shown name of the resource type.</summary>
        public class Model
        {
            public string Name { get; set; }
            public string Initials { get; set; }
            public string Type { get; set; }
            public string Code { get; set; }
            public string Email { get; set; }
            public string Group { get; set; }
            public string MaterialLabel { get; set; }
            public string Notes { get; set; }
        }

        private readonly Resource m_resource;

        public ResourceInfoHelper(Resource resource)
        {
            m_resource = resource;
        }

        /// <summary>
        /// Writes the model's values that changed; a type name that is not one of the language's
        /// resource types (RESOURCE_WORK, kFRMResSheet_Material, RESOURCE_COST) leaves the type.
        /// The material label is kept only for material resources. A new type reschedules the
        /// project, as the Type cell does. True when anything changed.
        /// </summary>
        public bool PerformCheck(Model model)
        {
            var r = m_resource;
            bool changed = false;
            changed |= Set(r.Name, model.Name, v => r.Name = v);
            changed |= Set(r.Initials, model.Initials, v => r.Initials = v);
            changed |= Set(r.Code, model.Code, v => r.Code = v);
            changed |= Set(r.EmailAddress, model.Email, v => r.EmailAddress = v);
            changed |= Set(r.Group, model.Group, v => r.Group = v);
            changed |= Set(r.Notes, model.Notes, v => r.Notes = v);

            var lang = r.ParentFile != null ? r.ParentFile.Lang : null;
            MPPResourceTypeEnum? type = null;
            if (model.Type == Text(lang, "RESOURCE_WORK")) type = MPPResourceTypeEnum.Work;
            else if (model.Type == Text(lang, "kFRMResSheet_Material")) type = MPPResourceTypeEnum.Material;
            else if (model.Type == Text(lang, "RESOURCE_COST")) type = MPPResourceTypeEnum.Cost;
            if (type.HasValue && (r.Type == null || r.Type.ResourceType != type.Value))
            {
                r.Type = new MPPResourceType(r.ParentFile, type.Value);
                // the assignments' work and cost, and their tasks, follow the new type
                r.ParentFile?.CalculateProject();
                changed = true;
            }
            if (r.IsMaterial())
                changed |= Set(r.MaterialLabel, model.MaterialLabel, v => r.MaterialLabel = v);
            return changed;
        }

        private static bool Set(string current, string value, System.Action<string> set)
        {
            if (value == null || value == (current ?? "")) return false;
            set(value);
            return true;
        }

        private static string Text(Lang lang, string key)
        {
            return lang != null ? lang.ValueForKey(key) : key;
        }
    }
}
