namespace DatabaseLibrary.Misc
{
    public static class StringExtensions
    {
        /// <summary>Text als SQL-Literal in Anführungszeichen (maskiert); <see langword="null"/> wird NULL.</summary>
        public static string ToDBValue(this string Text) => DbTools.ValueToDBValue(Text);
    }
}
