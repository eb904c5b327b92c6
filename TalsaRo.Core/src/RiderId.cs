namespace TalsaRo.Core
{
    /// <summary>
    /// Rider ids compared with IRider.Id (Constants' rider ids).
    /// </summary>
    public enum RiderId
    {
        AccidentDisability = Constants.DabRiderId,
        TermRiderNew = Constants.TermRiderNewId
    }
}
