/*
 * Loads sprites into UI Images from URLs or file paths, with a sprite cache in memory and, for
 * URLs that carry a query string, a copy on disk under persistentDataPath/imgs. LoadImage first
 * checks the memory cache by full URL, then the disk copy keyed by file name, and only then
 * downloads. ImageDownloaded writes the bytes to disk, sets the sprite with a fade-in and caches
 * it by URL. FetchImage only warms the memory cache. clearMemoryCache frees the entries that were
 * loaded from disk.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class ImageLoader : Singleton<ImageLoader> {
	/// <summary>
	/// Keys are either full URLs (downloads) or bare file names (disk loads). clearMemoryCache uses
	/// the "http" prefix to tell them apart.
	/// </summary>
	private Dictionary<string, Sprite> imageMemoryCacheDic;
	public ImageLoader()
	{
		imageMemoryCacheDic = new Dictionary<string, Sprite>();
	}

	public void LoadImage(string url, Image image, bool forceNoUseCache = false)
	{
		if (string.IsNullOrEmpty(url) || image == null)
		{
			return;
		}

		// 指定 强制不使用缓存机制 的情况下不应该尝试从cache的map中
		if (imageMemoryCacheDic.ContainsKey(url) && !forceNoUseCache)
		{
			image.sprite = imageMemoryCacheDic[url];
			return;
		}

		// A path that is not http must already exist as a file, or the call does nothing.
		if (!url.StartsWith("http") && !File.Exists(url))
        {
			return;
        }

		if (url.IndexOf("?") != -1)
        {
			string urlPath = url.Split('?')[0];
			string imgName = urlPath.Substring(urlPath.LastIndexOf("/") + 1);
			string path = Application.persistentDataPath + "/imgs";
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			if (File.Exists(Application.persistentDataPath + "/imgs/" + imgName))
			{
				//如果SD卡中图片存在，则进行修改
				if (imageMemoryCacheDic.ContainsKey(imgName) && !forceNoUseCache)
				{
					image.sprite = imageMemoryCacheDic[imgName];
					return;
				}
				else
				{
					var bytes = File.ReadAllBytes(Application.persistentDataPath + "/imgs/" + imgName);
					// LoadImage resizes the 0x0 texture to the decoded size. Pivot zero puts the
					// sprite's origin at its bottom-left corner.
					Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                    texture.LoadImage(bytes);
                    var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    image.sprite = sprite;
                    if (imageMemoryCacheDic.ContainsKey(imgName))
                    {
                        imageMemoryCacheDic[imgName] = sprite;
                    }
                    else {
                        imageMemoryCacheDic.Add(imgName, sprite);
                    }
				}
				return;
			}

		}
		var request = new BestHTTP.HTTPRequest(new Uri(url), ImageDownloaded);
		request.DisableCache = false;
		// The target Image travels in Tag so the callback knows where to put the result.
		request.Tag = image;
		Debug.Log("=========url==========" + url);
		request.Send();
	}

	/// <summary>
	/// Downloads into the memory cache only, without an Image and without writing to disk. With
	/// forceNoUseCache, the file-existence check on a path that is not http is skipped.
	/// </summary>
	public void FetchImage(string url, bool forceNoUseCache = false)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		if (imageMemoryCacheDic.ContainsKey(url) && !forceNoUseCache)
		{
			return;
		}
		if (!url.StartsWith("http") && !File.Exists(url) && !forceNoUseCache)
		{
			return;
		}
		var request = new BestHTTP.HTTPRequest(new Uri(url), ImageFetched);
		request.DisableCache = false;
		request.Tag = null;
		request.Send();
	}
	void ImageFetched(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		if (req.State == BestHTTP.HTTPRequestStates.Finished)
		{
			if (resp.IsSuccess)
			{
				string url = req.Uri.OriginalString;

				Texture2D texture = resp.DataAsTexture2D;

				Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));



				if (imageMemoryCacheDic.ContainsKey(url))
				{
					imageMemoryCacheDic[url] = sprite;
				}
				else
				{
					imageMemoryCacheDic.Add(url, sprite);
				}
			}
		}
	}
	void ImageDownloaded(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		if (req.State == BestHTTP.HTTPRequestStates.Finished)
		{
			if (resp.IsSuccess)
			{
				string url = req.Uri.OriginalString;

				if (url.IndexOf("?") != -1)
				{
					var urlPath = url.Split('?')[0];
					var imgName = urlPath.Substring(urlPath.LastIndexOf("/") + 1);
					string path = Application.persistentDataPath + "/imgs";
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}
					File.WriteAllBytes(Application.persistentDataPath + "/imgs/" + imgName, resp.Data);
				}

				// If Tag is not an Image, the file has still been saved to disk, but the sprite is
				// neither assigned nor cached.
				var image = req.Tag as Image;

				Texture2D texture = resp.DataAsTexture2D;

				Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));

				if (image == null)
				{
					Debug.LogWarning("ImageDownloaded_______image NULL " + url);
					return;
				}

				image.sprite = sprite;

                
				// Finishes any running tween on the Image first, so the new fade from alpha 0 to
				// its current alpha over 0.5 s starts cleanly.
				image.DOComplete();
                
                image.DOFade(0, 0.5f).From().SetAutoKill(true);



				if (imageMemoryCacheDic.ContainsKey(url))
				{
					imageMemoryCacheDic[url] = sprite;
				}
				else
				{
					imageMemoryCacheDic.Add(url, sprite);
				}
            }
		}
	}

    /// <summary>
    /// Destroys the textures and sprites whose keys do not start with "http", which are the
    /// disk-loaded ones, and keeps downloaded ones. Keys are gathered first because a Dictionary
    /// cannot be changed while it is being enumerated.
    /// </summary>
    public void clearMemoryCache() {
        List<string> removeList = new List<string>();

        foreach (var tmp in imageMemoryCacheDic)
        {
            if (!tmp.Key.StartsWith("http"))
            {
                UnityEngine.Object.DestroyImmediate(tmp.Value.texture);
                UnityEngine.Object.DestroyImmediate(tmp.Value);
                removeList.Add(tmp.Key);
            }
        }


        foreach (var tmp in removeList)
        {

            imageMemoryCacheDic.Remove(tmp);

        }

    }
}
