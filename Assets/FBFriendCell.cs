using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// List cell for one friend with a send button and a profile picture loaded in the background.
/// </summary>
public class FBFriendCell : MonoBehaviour
{
    private const int MaxLoadRequests = 6;
    /// <summary>
    /// Shared across all cells, so at most six picture downloads run at once; further requests wait
    /// a frame at a time until a slot frees.
    /// </summary>
    private static HashSet<string> PendingProfilePictures = new HashSet<string>();

    public Action SendGiftCallback { get; set; }
    public FBUser User { get; set; }

    public tk2dSprite Image;
    public tk2dTextMesh Name;
    public tk2dTextMesh ButtonText;
    public tk2dUIToggleButton Checkbox;

    void Start()
    {

    }

    public bool IsChecked()
    {
        if (Checkbox == null)
        {
            return false;
        }

        return Checkbox.IsOn;
    }

    /// <summary>
    /// Sets up the cell with the provided user.
    /// </summary>
    /// <param name="user">The user to populate the cell with.</param>
    public void Populate(FBUser user, Action sendGiftCallback, bool isInvite)
    {
        // Without a runner there is nothing to start the picture coroutine on, so the cell is left
        // unpopulated.
        if (user == null || UnityRunner.Instance == null)
        {
            return;
        }

        ButtonText.text = isInvite ? "SEND INVITE" : "SEND GIFT";     
       
        // Try to set the name. It might not be the cleanest version we'd like to put up with, but this is the name the user goes by (no last name).
        if (Name != null && !string.IsNullOrEmpty(user.Name))
        {
            Name.text = user.Name;
        }
       
        // Load the profile picture
        UnityRunner.Instance.StartCoroutine(
            LoadProfilePic(
                user.ImageUrl,
                delegate(Texture2D t)
                {
                    if (t == null)
                    {
                        Debug.LogError("Bad texture from profile pic");
                        return;
                    }

                    // The download can finish after the cell was hidden or destroyed; the texture
                    // is then dropped.
                    if (Image == null || Image.gameObject == null || !Image.gameObject.activeInHierarchy)
                    {
                        return;
                    }

					UnityEngine.Renderer imageRenderer = Image.gameObject.GetComponent<UnityEngine.Renderer>();
                    if (imageRenderer == null)
                    {
                        return;
                    }

                    imageRenderer.material.mainTexture = t;

                    // Now set the UV so the texture is stretched to cover the mask
                    MeshFilter meshFilter = Image.gameObject.GetComponent<MeshFilter>();
                    if (meshFilter == null)
                    {
                        return;
                    }

                    // Sets the four corner UVs to the full 0..1 range so the whole picture covers
                    // the quad. This edits the shared mesh, so every user of that mesh is
                    // affected.
                    Vector2[] uvs = meshFilter.sharedMesh.uv;
                    uvs[0] = new Vector2(0, 0);
                    uvs[1] = new Vector2(1, 0);
                    uvs[2] = new Vector2(0, 1);
                    uvs[3] = new Vector2(1, 1);
                    meshFilter.sharedMesh.uv = uvs;
                }
            )
        );

        User = user;
        SendGiftCallback = sendGiftCallback;
    }
	
	public void SendGift()
	{
		if (this.SendGiftCallback != null)
			SendGiftCallback();
	}

    private IEnumerator LoadProfilePic(string url, Action<Texture2D> callback)
    {
        while (PendingProfilePictures.Count >= MaxLoadRequests)
        {
            yield return null;
        }

        // Keyed by URL, so two cells loading the same URL count as one slot, and the first to
        // finish frees it for both.
        PendingProfilePictures.Add(url);

        using (WWW www = new WWW(url))
        {
            yield return www;
            if (callback != null)
            {
                callback(www.texture);
            }
        }

        PendingProfilePictures.Remove(url);
    }
}
