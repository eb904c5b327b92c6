/*
 * Lists the medical report kinds the core can name, as thirty members.
 */
namespace TalsaRo.Core
{
    /// <summary>
    /// Values are implicit, starting at zero in declaration order, so inserting a member anywhere
    /// but the end renumbers every later one.
    /// </summary>
    public enum MedicalReport
    {
        Mer,
        MerForNonStandardAgeProof,
        MerForNmgProfessional,
        Fbs,
        Ecg,
        Sbt13,
        Rua,
        Haemogram,
        Hbsag,
        Hba1c,
        Ctmt,
        ChestXRay,
        AntiHcv,
        UsgAbdomen,
        SpotUrine,
        Echo2D,
        Echo2DDoppler,
        Lipidogram,
        Hiv,
        Hb,
        PsaMaleLives,
        JuvenileFmr,
        SerumCreatinine,
        Lft,
        Hbalc,
        UrineCotinine,
        VideoMer,
        MinorHeightWeightInAcr,
        SchoolReport,
        ImmunizationRecord
    }
}
