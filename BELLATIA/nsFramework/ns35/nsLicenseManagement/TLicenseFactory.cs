namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement
{
    #region TLicenseFactory

    /// <summary>
    /// Factory responsável por criar uma instância de TLicense dependendo da resposta de TLicArchive.
    /// </summary>
    internal static class TLicenseFactory
    {
        #region Class Static Methods

        /// <summary>
        /// Método responsável por criar uma instância de TLicense.
        /// </summary>
        /// <param name="AIResponse">Parâmetro que contém as informações da chave de ativação.</param>
        /// <param name="AICorporation">Parâmetro que contém o instalador.</param>
        /// <returns>Retorna uma instância de TLicenseOpen, TLicenseNormal, TLicenseTrial ou TLicenseEvaluation.</returns>
        internal static TLicense Create(TActivationSettings AIResponse, string AICorporation)
        {
            #region Validation

            // Missing settings are reported as code 11 at WARNING level.
            if (AIResponse == null)
            {
                throw new TLicenseException(11, (uint)ReasonLog.INVALID_ACTIVATION_SETTING, (uint)TLicenseException.ExceptionLevel.WARNING);
            }

            #endregion

            // Matching is exact and case-sensitive, so a lowercase or padded type string, or a
            // null one, matches no case and reaches the final throw.
            switch (AIResponse.Response.LicenseType)
            {
                case "OPEN":
                    return new TLicenseOpen(AIResponse, AICorporation);
                case "NORMAL":
                    return new TLicenseNormal(AIResponse, AICorporation);
                case "TRIAL":
                    return new TLicenseTrial(AIResponse, AICorporation);
                case "EVALUATION":
                    return new TLicenseEvaluation(AIResponse, AICorporation);
            }

            // Any type outside the four known ones ends here with code 15 at LICENSE_FAILURE
            // level, more severe than the WARNING used for missing settings.
            throw new TLicenseException(15, (uint)ReasonLog.INVALID_ACTIVATION_SETTING, (uint)TLicenseException.ExceptionLevel.LICENSE_FAILURE);
        }

        #endregion
    }

    #endregion
}
