namespace LANDETRO.FaxMaker.Logging
{
    /// <summary>
    ///     Logger of the FaxMaker components
    /// </summary>
    public interface IFaxMakerLogger
    {
        /// <summary>
        /// fmt is a composite format whose {0}-style placeholders are filled from args.
        /// </summary>
        void Error(string fmt, params object[] args);
    }
}
