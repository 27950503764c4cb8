/*
 * Holds a player's name, default name and a read-only user id backed by a protected field that
 * this class and derived classes can set.
 */
using UnityEngine;

public class PlayerCtrl
{
    #region Constructor
    public PlayerCtrl()
    {
        Init();
    }
    #endregion Constructor

    #region Properties
    public string Name { get; set; }
    public string DefaultName { get; set; }
    public long UserId { get { return m_userId; } }
    #endregion Properties
    
    #region Protected Members

    protected long m_userId;
    #endregion Protected Members

    private void Init()
    {
        
    }
}
