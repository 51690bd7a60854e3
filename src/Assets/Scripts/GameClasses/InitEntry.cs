/*
 * Runs the startup splash. After a three-second countdown it plays the curtain, then additively
 * loads the "main" scene and shows the load percentage. When loading completes it destroys itself
 * and sets the curtain's finished flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitEntry : MonoBehaviour {

    public static InitEntry instance;

    public MeshRenderer logoMat;
    public Curtain curtain;
    private AsyncOperation async;
    private float time = 3.0f;
    public Text tex;
    /// <summary>
    /// Starts at -1 so the first progress value, even 0, is written to the label.
    /// </summary>
    private float preProg = -1;

    public void Awake() {
        instance = this;
        foreach(Material m in logoMat.materials) {
        }
        StaticAnalytics_DDNA.RefreshDDNA();
    }
	
	// Update is called once per frame
	void Update () {
        Application.targetFrameRate = 60;
        foreach(Material m in logoMat.materials) {
        }
        if(time > 0) {
            time -= Time.deltaTime;
            if(time<= 0) {
                curtain.Launch(delegate {
                    // Loading is additive, so this object stays alive until the completion handler
                    // destroys it.
                    async = SceneManager.LoadSceneAsync("main", LoadSceneMode.Additive);
                    async.completed += delegate(AsyncOperation a) {
                        Destroy(gameObject);
                        Curtain.finished = true;
                    };
                });
            }
        }
        // The label is rewritten only when progress changes; a progress of 0.9 shows "Loading...
        // 90%".
        if(async != null && preProg != async.progress) {
            tex.text = "Loading... " + (async.progress * 100f).ToString("0") + "%";
            preProg = async.progress;
        }
	}
}
