namespace ValdeTra.Mpp
{
    public partial class ViewData
    {
        public Velvario.Print.AdvancedPrintSettings AdvancedPrintSettings { get; set; }

        // Page header and footer parts, as RTF with &[...] fields
        public string Header_RTF_Left { get; set; } = "";
        public string Header_RTF_Center { get; set; } = "";
        public string Header_RTF_Right { get; set; } = "";
        public string Footer_RTF_Left { get; set; } = "";
        public string Footer_RTF_Center { get; set; } = "";
        public string Footer_RTF_Right { get; set; } = "";

        /// <summary>The file's resources, without the empty ones unless withNull.</summary>
        public System.Collections.Generic.List<Resource> GetAllResources(bool withNull)
        {
            var list = new System.Collections.Generic.List<Resource>();
            foreach (Resource r in mFile.AllResources)
                if (withNull || !r.IsNull) list.Add(r);
            return list;
        }
    }
}
