namespace TalsaRo.Core
{
    /// <summary>
    /// Which calculator a result screen shows.
    /// </summary>
    public enum CalculatorResultType
    {
        LateFee,
        VestedBonus,
        BackDating,
        MedicalCalculator
    }
}
