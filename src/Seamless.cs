/*
 * Batches level play counts and sends them to the server, and also plays the shared click sound.
 * OnlinePlayCount(false) raises a local count in Settings.playCountDic, and OnlinePlayCount(true)
 * moves that count into toPush. Update sends toPush at once when no wait is running, then starts a
 * 60 second wait, so later entries go out at most once per wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Seamless : MonoBehaviour {
    /// <summary>
    /// Counts waiting to be sent. Keys starting with "ID" hold server ids; the other keys are local
    /// level names.
    /// </summary>
    public Dictionary<string,int> toPush = new Dictionary<string, int>();
    private bool shouldPush;
    private bool waiting;
    private AudioSource clickSource;

    public void Start() {
        clickSource = gameObject.AddComponent<AudioSource>();
        gameObject.GetComponent<AudioSource>().clip = Settings.clickClip;
    }

    public void Update() {
        // Starting the wait here also sets shouldPush, so the first batch is sent in this same
        // frame. Anything queued during the 60 seconds is held for the next cycle.
        if (!waiting && toPush.Count > 0) {
            shouldPush = true;
            waiting = true;
            StartCoroutine(Wait());
        }

        if (shouldPush && toPush.Count > 0) {
            shouldPush = false;
            //Push
            StartCoroutine(ActuallyPush());
        }
    }

    public void ClickSound() {
        clickSource.Play();
    }

    public IEnumerator ActuallyPush() {
        string names = string.Empty, amounts = string.Empty;
        string names2 = string.Empty, amounts2 = string.Empty;

        // Example: {"Hill":2, "ID42":3} gives names "Hill,", amounts "2,", names2 "42," and
        // amounts2 "3,". Every entry keeps a trailing comma.
        for (int i = 0; i < toPush.Count; i++) {
            if (toPush.Keys.ElementAt(i).StartsWith("ID")) {
                names2 += toPush.Keys.ElementAt(i).Replace("ID", string.Empty) + ",";
                amounts2 += toPush.Values.ElementAt(i) + ",";
            } else {
                names += toPush.Keys.ElementAt(i) + ",";
                amounts += toPush.Values.ElementAt(i) + ",";
            }
        }

        // The queue is cleared before sending, so entries added while the requests run go into the
        // next batch.
        toPush.Clear();

        WWWForm form = new WWWForm();
        form.AddField("unique", names);
        form.AddField("amount", amounts);
        WWW download = new WWW(Settings.host + "account/incrementlcnew.pl", form);

        // The id batch is sent only after the name batch request finishes, and both requests go
        // out even when a list is empty.
        yield return download;

        WWWForm form2 = new WWWForm();
        form2.AddField("unique", names2);
        form2.AddField("amount", amounts2);
        WWW download2 = new WWW(Settings.host + "account/incrementlcnewnew.pl", form2);

        yield return download2;
    }

    public void OnApplicationPause(bool isPaused) {
        if (isPaused) {
            Supersonic.Agent.onPause();
        } else {
            Supersonic.Agent.onResume();
        }
    }

    public IEnumerator Wait() {
        yield return new WaitForSeconds(60);
        waiting = false;
    }

    public IEnumerator OnlinePlayCount(bool push) {
        if (push) {
            if (Settings.playCountDic.ContainsKey(LevelEditorUI.localLevelName)) {
                int amountToAdd = Settings.playCountDic[LevelEditorUI.localLevelName];
                Settings.playCountDic.Remove(LevelEditorUI.localLevelName);
                // A level with a server id is keyed "ID"+id, so ActuallyPush sends it to the id
                // endpoint. Counts for the same key add up, so 2 already queued plus 3 gives 5.
                string key = LevelEditorUI.currentLevel.theId == string.Empty ? LevelEditorUI.localLevelName : "ID" + LevelEditorUI.currentLevel.theId;
                if (!toPush.ContainsKey(key)) {
                    toPush.Add(key, amountToAdd);
                } else {
                    toPush[key] = toPush[key] + amountToAdd;
                }
            }
        } else {
            if (!Settings.playCountDic.ContainsKey(LevelEditorUI.localLevelName)) {
                Settings.playCountDic.Add(LevelEditorUI.localLevelName, 0);
            }

                if (Settings.playCountDic.ContainsKey(LevelEditorUI.localLevelName)) {
                    Settings.playCountDic[LevelEditorUI.localLevelName] = Settings.playCountDic[LevelEditorUI.localLevelName] + 1;
                }

            yield return 0;
        }
    }
}
