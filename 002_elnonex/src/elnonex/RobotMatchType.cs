namespace ELNONEX
{
    /// <summary>
    /// A robot's part in a party test: the HOST invites its party, an INVITEE answers the
    /// invitation.
    /// </summary>
    public enum RobotMatchType
    {
        HOST,
        INVITEE
    }
}
