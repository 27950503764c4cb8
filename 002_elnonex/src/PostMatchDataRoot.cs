/*
 * Response wrapper carrying a result code and the post-match results.
 */
using System;

[Serializable]
public class PostMatchDataRoot
{
    public int code;

    public PostMatchData data;

    public PostMatchDataRoot()
    {
    }
}
