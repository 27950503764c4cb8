/*
 * Unity component that creates, updates every frame and stops a test client and a test server,
 * each switched on by its own public flag.
 */
using UnityEngine;

public class ClientServerTest : MonoBehaviour
{
    private TestClient m_client;
    private TestServer m_server;

    public bool EnableServer = true;
    public bool EnableClient = true;

    // Use this for initialization
    private void Start ()
    {
        if ( EnableClient ) {
            m_client = new TestClient();
            m_client.Start();
        }
        if ( EnableServer ) {
            m_server = new TestServer();
            m_server.Start();
        }
    }

    // Update is called once per frame
    private void Update ()
    {
        // Checks the same flags that Start used to decide which instances to create.
        if ( EnableClient ) {
            m_client.Update();
        }
        if ( EnableServer ) {
            m_server.Update();
        }
    }

    /// <summary>
    /// Unity calls this when the component is destroyed, so each instance that was started gets
    /// stopped.
    /// </summary>
    private void OnDestroy()
    {
        if ( EnableClient ) {
            m_client.Stop();
        }
        if ( EnableServer ) {
            m_server.Stop();
        }
    }
}
