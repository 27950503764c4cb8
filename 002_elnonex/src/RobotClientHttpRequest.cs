/*
 * Declares an empty class with only a no-argument constructor and no state or behaviour.
 */
using ELNONEX;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using ELNONEX.Event;

public class RobotClientHttpRequest
{
    public RobotClientHttpRequest()
    {
    }
}
