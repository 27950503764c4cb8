/*
 * Holds the string keys of replay events, such as starting a recording or a replay. Each value is
 * spelled exactly like its constant's name.
 */
using UnityEngine;

public class ReplayEvents
{

    public const string EVENT_RECORD_START = "EVENT_RECORD_START";

    public const string EVENT_REPLAY_START = "EVENT_REPLAY_START";

    public const string EVENT_REPLAY_END = "EVENT_REPLAY_END";

    public const string EVENT_REPLAY_REGISTER = "EVENT_REPLAY_REGISTER";

    public const string EVENT_REPLAY_UNREGISTER = "EVENT_REPLAY_UNREGISTER";

    public const string EVENT_SEND_LAST_HIT_DATA = "EVENT_SEND_LAST_HIT_DATA";

    public const string EVENT_REPLAY_START_TIME = "EVENT_REPLAY_START_TIME";
}
