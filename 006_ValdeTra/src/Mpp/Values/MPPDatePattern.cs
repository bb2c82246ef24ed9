namespace ValdeTra.Mpp
{
    /// <summary>
    /// The date patterns of a file's timescale, in the file's language.
    /// </summary>
    public class MPPDatePattern
    {
        private readonly Lang m_lang;

        public MPPDatePattern(Lang lang)
        {
            m_lang = lang;
        }
    }
}
