/*
 * A claim count paired with an integer date; ProfileData creates one by default.
 */
using System;
using UnityEngine;

[Serializable]
public class ReplayClaimsData
{
    public int claims;

    public int date;
}
