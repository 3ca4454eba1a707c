// Replacement for Unity's AssetBundleManager sample (namespace AssetBundles) that holds no bundles: every asset comes from Resources/, the manifest lists nothing, nothing is ever downloaded and loading is done at once.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	/// <summary>An operation that a coroutine can wait on (yield return StartCoroutine(op)).</summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return !IsDone();
		}

		public void Reset()
		{
		}

		public abstract bool IsDone();
	}

	/// <summary>Loading the manifest: there is none to fetch, so it is done at once.</summary>
	public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
	{
		public override bool IsDone()
		{
			return true;
		}
	}

	/// <summary>Loading one asset: read from Resources/ when the operation is made, so it is done at once.</summary>
	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		private readonly Object asset;

		internal AssetBundleLoadAssetOperation(Object asset)
		{
			this.asset = asset;
		}

		public T GetAsset<T>() where T : Object
		{
			return asset as T;
		}

		public override bool IsDone()
		{
			return true;
		}
	}

	/// <summary>The list of bundles the build has: none.</summary>
	public class AssetBundleManifest
	{
		public string[] GetAllAssetBundles()
		{
			return new string[0];
		}

		public string[] GetAllAssetBundlesWithVariant()
		{
			return new string[0];
		}
	}

	public class AssetBundleManager : MonoBehaviour
	{
		/// <summary>The manager's object, made by Initialize and kept across scenes (ManagerMain destroys it on returning to sign-in).</summary>
		public static AssetBundleManager Instance;

		/// <summary>Set by the game when a download or check fails.</summary>
		public static bool bError;

		/// <summary>Variant names (lower case) preferred when a bundle has variants.</summary>
		public static string[] ActiveVariants = new string[0];

		/// <summary>Where bundles would be downloaded from; kept only, nothing is fetched.</summary>
		public static string BaseDownloadingURL = string.Empty;

		private static AssetBundleManifest manifest;

		public static AssetBundleManifest AssetBundleManifestObject
		{
			get { return manifest; }
		}

		/// <summary>Assets are loaded straight from Resources/, as in the sample's simulation mode.</summary>
		public static bool IsSimulateAssetBundle
		{
			get { return true; }
		}

		/// <summary>The game data tables are read from Resources/, not from bundles.</summary>
		public static bool IsGameDataNoBundle
		{
			get { return true; }
		}

		public static void SetSourceAssetBundleURL(string absolutePath)
		{
			BaseDownloadingURL = absolutePath ?? string.Empty;
			if (BaseDownloadingURL.Length > 0 && !BaseDownloadingURL.EndsWith("/"))
				BaseDownloadingURL += "/";
		}

		/// <summary>Makes the manager's object and its (empty) manifest; the operation is already done.</summary>
		public static AssetBundleLoadOperation Initialize()
		{
			if (Instance == null)
			{
				GameObject go = new GameObject("AssetBundleManager", typeof(AssetBundleManager));
				DontDestroyOnLoad(go);
				Instance = go.GetComponent<AssetBundleManager>();
			}
			manifest = new AssetBundleManifest();
			bError = false;
			return new AssetBundleLoadManifestOperation();
		}

		/// <summary>
		/// The asset named assetName read with Resources.Load: by its name, as a bundle finds its
		/// assets, else under a folder named after the bundle. type is the asset's kind (GameObject,
		/// TextAsset, Sprite...).
		/// </summary>
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			Object asset = Resources.Load(assetName, type);
			if (asset == null && !string.IsNullOrEmpty(assetBundleName))
				asset = Resources.Load(assetBundleName + "/" + assetName, type);
			if (asset == null)
				Debug.LogWarning("AssetBundleManager: no asset " + assetName + " (" + type.Name + ") in Resources for bundle " + assetBundleName);
			return new AssetBundleLoadAssetOperation(asset);
		}

		/// <summary>Loads a bundle and its dependencies: no bundle has that name, so nothing is loaded.</summary>
		public static void LoadAssetBundleAll(string assetBundleName)
		{
			Debug.Log("AssetBundleManager: no bundle " + assetBundleName + ", its assets come from Resources");
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
		}

		/// <summary>Unloads the loaded variant bundles: none are loaded.</summary>
		public static void UnLoadVariants()
		{
		}

		/// <summary>The bundles of the list that are not in the cache yet: none, since there is nothing to download.</summary>
		public static List<string> GetNoCachedAssetName(List<string> assetBundleNames)
		{
			return new List<string>();
		}

		/// <summary>Download size in bytes of a bundle: nothing to download.</summary>
		public static long GetDownloadSize(string assetBundleName)
		{
			return 0;
		}

		/// <summary>Bundles being downloaded now: none.</summary>
		public static List<string> GetAllDownloadMap()
		{
			return new List<string>();
		}

		/// <summary>Bytes received so far of the bundles in sizeMap (name to size): no downloads run.</summary>
		public static long GetDownloadProgress(Dictionary<string, long> sizeMap)
		{
			return 0;
		}

		/// <summary>Bundles of the list finished so far: no downloads run.</summary>
		public static int GetDownloadProgress(List<string> assetBundleNames)
		{
			return 0;
		}

		public static bool IsAllDownloadDone()
		{
			return true;
		}

		/// <summary>Whether every bundle of the list is loaded: the list names no bundle the manager has, so only an empty list passes.</summary>
		public static bool CheckLoadedAsset(List<string> assetBundleNames)
		{
			return assetBundleNames == null || assetBundleNames.Count == 0;
		}
	}

	public static class Utility
	{
		/// <summary>The platform's folder name for bundles and per-platform files, as the sample names them.</summary>
		public static string GetPlatformName()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return "Android";
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
					return "Windows";
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.OSXEditor:
					return "OSX";
				default:
					return Application.platform.ToString();
			}
		}
	}
}
