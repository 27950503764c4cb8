using System;
using System.Collections.Generic;
using System.Diagnostics;
using Amazon;
using Amazon.CloudWatchLogs;
using Amazon.CloudWatchLogs.Model;
using static ServerPortBench;
using UnityEngine;

namespace GameLiftLogger {
/// <summary>
/// This is a simple library to wrap the complexities when posting messages to CloudWatch Logs.
/// </summary>
public class Log{
    List<InputLogEvent> logEvents;
    AmazonCloudWatchLogsClient            acwlc;
    String                                logGroupName;   // Name of the log group to push logs to
    String                                logStreamName;
    String                                sequenceToken;  // NextSequenceToken

    /// <summary>
    /// Creates a log instance that writes to the provided log group
    /// </summary>
    /// <param name="_logGroupName">Name of the log group to push logs to</param>
    public Log(String _logGroupName) {
        logGroupName = _logGroupName;
        acwlc = new AmazonCloudWatchLogsClient (RegionEndpoint.GetBySystemName(ServerPortBench.GameLiftSetting.CONF_GAMELIFT_LOGREGION));
        logEvents  = new List<InputLogEvent> ();
        // Instance, process id, UTC start time and port together keep streams from clashing when
        // several server processes share one machine or restart on it.
        logStreamName = GetInstanceID() + "_" + Process.GetCurrentProcess().Id + "_" + DateTime.UtcNow.ToString ("yyyy-MM-ddTHH.mm.ssZ");
        logStreamName += "_"+ServerPortBench.GameLiftSetting.CONF_PVP_PORT;
        Console.WriteLine(":) LogStreamName: "+logStreamName);
        CreateLogStream();
    }


    /// <summary>
    /// Adds event to log
    /// </summary>
    /// <param name="message">Message to add to the log.</param>
    /// <param name="flush">"true" to put the accumulated logs to Cloud Watch Logs immediately.
    /// "false" .. do not put it yet. Note that PutEvents always collects all logs in the buffer (which are not submitted yet)
    /// and puts them at once.
    /// </param>
    public void Event(String message, Boolean flush=false) {
        InputLogEvent logEvent = new InputLogEvent();
        logEvent.Message = message;
        // Every message goes to the console at once, so local output does not depend on flushing.
        Console.WriteLine("LOG "+message);
        logEvent.Timestamp = DateTime.UtcNow;
        logEvents.Add(logEvent);
        // Without flush, events wait in memory until PutEvents is called.
        if (flush){
            PutEvents();          
        }
    }
    /// <summary>
    /// Post events to Cloud Watch Logs immediatelly
    /// </summary>
    public void PutEvents(){
        // The request takes the buffer list itself, so it is cleared only after the call returns;
        // clearing it earlier would send an empty batch.
        PutLogEventsRequest putLogEventsRequest = new PutLogEventsRequest (logGroupName, logStreamName, logEvents);
        if (sequenceToken != null){
            putLogEventsRequest.SequenceToken = sequenceToken;   // This is not first message
        }
        PutLogEventsResponse  putLogEventsResponse = acwlc.PutLogEvents (putLogEventsRequest);
        if (putLogEventsResponse.HttpStatusCode != System.Net.HttpStatusCode.OK) {
            RiDebug.LogError("ERROR : LOGGING FAILED: PutLogEvents() returned"+putLogEventsResponse.HttpStatusCode);
        }
        // The token is taken even when the status is not OK, so the next call always sends
        // whatever the last response returned.
        sequenceToken = putLogEventsResponse.NextSequenceToken;
        // collections and sets are like arrays and need to be cleaned if you want to reuse them
        logEvents.Clear();
    }

    public int GetEventCounts() {
        // Returns the number of events buffered and not yet posted.
        if(logEvents == null) return 0;
        return logEvents.Count;
    }

        /// <summary>
        /// Create a log stream for this process
        /// </summary>
        private void CreateLogStream() {
        // Now create a log stream for this process to log to
        CreateLogStreamRequest putStreamRequest = new CreateLogStreamRequest (logGroupName, logStreamName);
        // Runs once per instance from the constructor; a second call with the same name would try
        // to create an existing stream.
        CreateLogStreamResponse createStreamResponse = acwlc.CreateLogStream (putStreamRequest);
        if (createStreamResponse.HttpStatusCode != System.Net.HttpStatusCode.OK) {
            // A failed creation is only reported, and the instance still buffers and later posts
            // to the named stream.
            RiDebug.LogError("ERROR  LOGGING FAILED: CreateLogStream() returned "+createStreamResponse.HttpStatusCode);
            return;
        }
    }

        private string GetInstanceID() {
            return InstanceMetadata.InstanceID;
        }

    }
}
