namespace TalsaRo.Core
{
    /// <summary>
    /// How copied quotation rows change.
    /// </summary>
    public enum CopyType
    {
        IncreaseTerm,
        DecreaseTerm,
        IncreaseDocByMonth,
        IncreaseDocByYear
    }
}
