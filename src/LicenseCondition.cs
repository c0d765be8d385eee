namespace LANDETRO.FaxMaker.CustomAction
{
    /// <summary>
    ///     This enum contains the possible conditions of the suplied license
    /// </summary>
    public enum LicenseCondition
    {
        /// <summary>
        /// InvalidLicense is the zero value, so a default condition means invalid.
        /// </summary>
        InvalidLicense,
        Evaluation,
        EvaluationExpired,
        ValidLicense
    }
}
