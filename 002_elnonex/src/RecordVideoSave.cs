/*
 * Turns an array of RenderTextures into an MP4 on Android through the serialized video converter.
 * Init sizes the output from the main camera's aspect, stores the frames and starts
 * InitialAllProperties. That coroutine copies an audio asset into the output folder, configures
 * the converter, overrides Time.captureFramerate, allocates one reusable texture and calls
 * SaveVideo. takeScreenshot then encodes each frame to JPEG, one per Unity frame, and
 * ScreenshotEnd closes the conversion. End restores the shared state and raises OnFileSaved, while
 * StopProgress aborts and performs the same reset without the event; on other platforms the
 * coroutine does nothing, so IsProgress stays true after Init.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class RecordVideoSave : MonoBehaviour {
    [SerializeField]
    private int frameRate = 20;
    [SerializeField]
    private int imageWidth = 800;
    [SerializeField]
    private tw.com.championtek.VideoConverter videoConverter;
    private int imageHeight = 600;
    /// <summary>
    /// Index of the next frame handed to the converter; reset to 0 by Init, End and StopProgress.
    /// </summary>
    private int indicator = 0;
    /// <summary>
    /// Time.captureFramerate as it was before recording, restored by End and StopProgress.
    /// </summary>
    private int catchFramerate = 0;
    private bool saveToCameraRoll = true;
    private string audioFileName = "success.mp3";
    private string attachedObjName = "default";
    private string folder = "Screenshot";
    private string path = string.Empty;
    private RenderTexture[] mFrames;
    /// <summary>
    /// Reused for every frame, so only one CPU-side texture exists during encoding; it is destroyed
    /// once the images are finished.
    /// </summary>
    private Texture2D imageOverview;
    /// <summary>
    /// Callback of progress when screenshot status is doing
    /// </summary>
    public event Action<string> OnFileSaveProgress = delegate { };
    /// <summary>
    /// Callback when video already saved
    /// </summary>
    public event Action<string> OnFileSaved = delegate { };

    public bool IsProgress {
        get;private set;
    }
    public string savePath
    {
        get;private set;
    }

    void Start()
    {
    }

    IEnumerator InitialAllProperties()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                path = tw.com.championtek.Utilties.CreateDirectoryIfNotExist(folder);
            }
            catch(Exception e)
            {
                RiDebug.LogError(e.ToString());
            }

            // Android assets live inside the APK, so the audio file is read through a jar:file URL
            // with WWW rather than with File.
            string base_path = "jar:file://" + Application.dataPath + "!/assets";
            RiDebug.Log("read audio file => " + Path.Combine(base_path, audioFileName));
            WWW www = new WWW(Path.Combine(base_path, audioFileName));

            yield return www;
            string file_path = string.Empty;
            // On a load error the audio copy is skipped and setup still continues.
            if(string.IsNullOrEmpty(www.error))
            {
                RiDebug.Log("read audio file successed! and length => " + www.bytes.Length);
                file_path = Path.Combine(path, audioFileName);
                File.WriteAllBytes(file_path, www.bytes);
                RiDebug.Log("write audio file to " + file_path);
            }
            if(gameObject != null)
            {
                attachedObjName = gameObject.name;
            }
            file_path = string.Empty;
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            string videoName = string.Format("SUPERCHARGED-{0}.mp4", timestamp);
            // The string "End" matches the name of the End method below, and attachedObjName is
            // the host GameObject's name.
            videoConverter.InitVars(attachedObjName, "End", videoName, file_path, imageWidth, imageHeight, frameRate, false, saveToCameraRoll);
            catchFramerate = Time.captureFramerate;
            // A fixed capture rate holds for the whole recording; the previous value is kept in
            // catchFramerate.
            Time.captureFramerate = frameRate;
            imageOverview = new Texture2D(imageWidth, imageHeight, TextureFormat.RGB24, false);
            SaveVideo();
        }
    }

    IEnumerator takeScreenshot()
    {
        foreach (var frame in mFrames)
        {
            // ReadPixels reads from RenderTexture.active, so each frame is made active for the
            // copy and cleared afterward.
            RenderTexture.active = frame;
            imageOverview.ReadPixels(new Rect(0, 0, frame.width, frame.height), 0, 0);
            imageOverview.Apply();
            RenderTexture.active = null;
            var bytes = imageOverview.EncodeToJPG();
            videoConverter.ConvertImageToVideo(bytes, indicator);
            indicator++;
            OnFileSaveProgress(string.Empty);
            // Yields after each frame, so encoding N frames spans N Unity frames instead of
            // blocking one.
            yield return null;
        }

        ScreenshotEnd();
    }

    public void ScreenshotEnd()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            videoConverter.DisplayProgress("Converting", "Processing");
            Destroy(imageOverview);
            videoConverter.ConvertImagesFinished();
        }
    }

    /// <summary>
    /// Mainly to inform all coroutines of RecordVideoSave have already finished
    /// </summary>
    public void End(string videoPath)
    {
        RiDebug.Log("Save to camera roll finished and temporary video path is " + videoPath);
        IsProgress = false;
        videoConverter.DismissProgress();
        videoConverter.DisplayMessage(videoPath);
        indicator = 0;
        mFrames = null;
        Time.captureFramerate = catchFramerate;
        OnFileSaved(videoPath);
    }

    /// <summary>
    /// Initialize all frames will be saved and adjust video ratio
    /// </summary>
    public void Init(RenderTexture[] frames)
    {
        if (Camera.main == null)
        {
            RiDebug.LogError("Missing main camera, making image 16:9");
            // Integer math, for example width 800 gives 800*9/16 = 450.
            this.imageHeight = Mathf.RoundToInt(imageWidth * 9 / 16);
        }
        else
        {
            // For example width 800 and aspect 16/9 give 800 / 1.778, about 450.
            imageHeight = Mathf.RoundToInt(imageWidth / Camera.main.aspect);
        }
        IsProgress = true;
        indicator = 0;
        mFrames = frames;
        StartCoroutine(InitialAllProperties());
    }



    /// <summary>
    /// Start screenshot procedures
    /// </summary>
    public void SaveVideo()
    {
        StartCoroutine(takeScreenshot());
    }

    /// <summary>
    /// StopAllCoroutines stops the running coroutines, so they do not run after this. The state is
    /// reset the same way as in End.
    /// </summary>
    public void StopProgress()
    {
        IsProgress = false;
        StopCoroutine(InitialAllProperties());
        StopCoroutine(takeScreenshot());
        // Halts both InitialAllProperties and takeScreenshot before the texture is destroyed, so
        // no later step reads from it.
        StopAllCoroutines();
        videoConverter.DisplayProgress("Converting", "Processing");
        Destroy(imageOverview);
        videoConverter.ConvertImagesFinished();
        IsProgress = false;
        indicator = 0;
        mFrames = null;
        Time.captureFramerate = catchFramerate;
    }
    
}
