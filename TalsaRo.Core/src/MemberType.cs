namespace TalsaRo.Core
{
    /// <summary>
    /// Role of a member on a policy or combination.
    /// </summary>
    public enum MemberType
    {
        Holder,
        JointHolder,
        Proposer,
        Child,
        Parent,
        Others
    }
}
