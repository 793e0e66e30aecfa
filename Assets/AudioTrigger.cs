/*
 * Plays the attached AudioSource on start with the chance given by Probability. With
 * OncePerSession set, it plays only if no trigger has played the same key yet. PlayedKeys is
 * static, so it is shared by all triggers for the life of the app.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioTrigger : MonoBehaviour
{
    public string Key;
    public bool OncePerSession;
    public float Probability;
    public static List<string> PlayedKeys = new List<string>();

    private void Start() {
        if(Random.Range(0f, 1f) < Probability)
        {
            bool containsKey = AudioTrigger.PlayedKeys.Contains( this.Key );

            if (!this.OncePerSession || !containsKey) {
                this.GetComponent<AudioSource>().Play();
                AudioTrigger.PlayedKeys.Add(this.Key);
            }
        }
    }

    private void Update()
    {
    }
}
