// Stand-in for the Megacool SDK (MegacoolEvent): a share or link event; the stand-in raises none.
public class MegacoolEvent
{
    public bool FirstSession { get; set; }
}
