/*
 * Shows one received gift request: the sender's name, the standard gift amount, and the sender's
 * profile picture. The picture is downloaded in a coroutine and applied to the cell's sprite when
 * it arrives. The request is kept in Request and cleared when the cell is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;

public class FBGiftCell : MonoBehaviour
{
    public tk2dSprite Image;
    public tk2dTextMesh Name;
    public tk2dTextMesh Reward;

    public FBRequest Request { get; private set; }

    public virtual void Populate(FBRequest request, FBUser friend)
    {
        Request = request;
        // A null friend gets the generic name and no picture.
        string nameText = friend == null ? "A friend" : friend.Name;

        // Set the title
        if (Name != null)
        {
            Name.text = nameText;
        }

        if (Reward != null)
        {
            // The amount comes from the "BasicGift" entry of the user's last bundle config, not
            // from the request.
            Reward.text = "+"+Astro.Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("BasicGift").Count);
        }

        if (friend == null || string.IsNullOrEmpty(friend.ImageUrl))
        {
            return;
        }

        // Load the profile picture
        string profileUrl = friend.ImageUrl;        
        // The coroutine runs on UnityRunner, not on this cell, so it keeps going if the cell is
        // destroyed. That is why the callback checks this and Image before using them.
        UnityRunner.Instance.StartCoroutine(
            LoadProfilePic(
                profileUrl,
                delegate(Texture2D t)
                {
                    if (t == null)
                    {
                        Debug.LogError("Bad texture from profile pic");
                        return;
                    }

                    // Unity's == reports a destroyed object as null, so this catches a cell
                    // removed while the download was in flight.
                    if (this == null || this.Image == null || this.Image.gameObject == null)
                    {
                        return;
                    }

					UnityEngine.Renderer imageRenderer = this.Image.gameObject.GetComponent<UnityEngine.Renderer>();
                    if (imageRenderer == null || imageRenderer.material == null)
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

                    // This writes to the shared mesh, so every renderer using that mesh gets these
                    // UVs. The indices assume a four-vertex quad, and the full 0 to 1 range
                    // stretches the whole picture across it.
                    Vector2[] uvs = meshFilter.sharedMesh.uv;
                    uvs[0] = new Vector2(0, 0);
                    uvs[1] = new Vector2(1, 0);
                    uvs[2] = new Vector2(0, 1);
                    uvs[3] = new Vector2(1, 1);
                    meshFilter.sharedMesh.uv = uvs;
                }
            )
        );
    }

    public void Dispose()
    {
        this.Request = null;
    }

    private void OnDestroy() 
    {
        this.Dispose();
    }

    /// <summary>
    /// Each call is unthrottled; one request is started per populated cell.
    /// </summary>
    private IEnumerator LoadProfilePic(string url, Action<Texture2D> callback)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (callback != null)
            {
                callback(www.texture);
            }
        }
    }
}
