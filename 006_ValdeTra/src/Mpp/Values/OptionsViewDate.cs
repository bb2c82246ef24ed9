namespace ValdeTra.Mpp
{
    /// <summary>
    /// The date display options of the views: which of the date formats is in use.
    /// </summary>
    public class OptionsViewDate
    {
        private readonly Lang m_lang;

        public OptionsViewDate(Lang lang)
        {
            m_lang = lang;
        }

        /// <summary>The number of the date format in use.</summary>
        public int Default { get; set; }
    }
}
