/*
 * Loads startup types and downloads incremental patches. On init it sends every type of the
 * executing assembly through the bundle's LoadDependencyInjection event, for listeners to
 * register. Patcher reads the local patch record and starts PatcherLoader as a coroutine.
 * PatcherLoader fetches the remote patch index and a file list for each version not yet recorded.
 * It then downloads each listed file into the resource folder, saves progress to the record and
 * reports everything through bundle events, ending with LoadControllerLoadResource.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BaseGame;
using Libraries;

namespace Game.GameBundle.Controller
{
	
	public class LoadController : BaseController
	{
		public LoadController (IBundle bd) : base(bd)
		{
		}
		
		public override void OnInit()
		{
			LoadDependencyInjection();
		}
		
		private void LoadDependencyInjection()
		{
			// Every type is dispatched, not only attributed ones, so each listener must filter for
			// what it needs.
			var listType = Assembly.GetExecutingAssembly().GetTypes();
			foreach (var type in listType)
			{
				mBundle.Dispatch((int)SystemEvent.LoadDependencyInjection, type);	
			}
		}
		
		
		private IEnumerator mPatcherRoutine;
		public void Patcher()
		{
			try
			{
				Service.SystemResource service = Service.SystemResource.Instance;
				string filename = service.GetPatcherFilePath();
				if (!service.DirectoryExists(service.GetResourcePath()))
					service.CreateDirectory(service.GetResourcePath());
				// Each entry is a Hashtable with version, source, loaded and maximum, and its
				// numbers are read as doubles, as the JSON decoder yields them.
				ArrayList localPatchList;
				if (!service.FileExists(filename))
				{
					localPatchList = new ArrayList();
				}
				else
				{
					// A missing or undecodable record becomes an empty list, so every remote
					// version counts as new.
					localPatchList = (ArrayList)JSON.JsonDecode(service.ReadAllText(filename));
					if (localPatchList == null)
						localPatchList = new ArrayList();
				}
				mBundle.Dispatch((int)SystemEvent.LoadControllerStatus);
				mPatcherRoutine = PatcherLoader(localPatchList);
				StartCoroutine(mPatcherRoutine);
			}
			catch (Exception err)
			{
				Debug.Log(err.Message);
			}
		}
		
		private IEnumerator PatcherLoader(ArrayList localPatchList)
		{
			Service.SystemResource system = Service.SystemResource.Instance;
			string url = system.GetPatcherURL();
			string dataUrl = system.GetPatcherPlatformURL();
			WWW loader = new WWW(url + "/" + "patcher.txt");
			yield return loader;
			if (!String.IsNullOrEmpty(loader.error))
			{
				mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherError, loader.error);
				StopCoroutine(mPatcherRoutine);
				yield return null;
			}
			
			ArrayList patchList = (ArrayList)JSON.JsonDecode(loader.text);
			if (patchList == null)
			{
				mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherError, "file pather error format");
				StopCoroutine(mPatcherRoutine);
				yield return null;
			}
			// Versions already recorded are not fetched here. With local 1,2 and remote 1,2,3,
			// only version 3 is loaded. Recorded but unfinished versions are resumed in the next
			// loop.
			List<int> localVersionList = localPatchList.Cast<Hashtable>().Select(i => (int)(double)i["version"]).ToList();
			List<Hashtable> loadVersionList = patchList.Cast<Hashtable>().Where(i => !localVersionList.Contains((int)(double)i["version"])).ToList();
			Dictionary<string, ArrayList> sourceList = new Dictionary<string, ArrayList > ();
			foreach (Hashtable load in loadVersionList)
			{
				int version = (int)(double)load["version"];
				string source = (string)load["source"];
				loader = new WWW(url + "/file/" + source);
				yield return loader;
				if (!String.IsNullOrEmpty(loader.error))
				{
					mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherError, loader.error);
					StopCoroutine(mPatcherRoutine);
					yield return null;
				}
				
				ArrayList fileList = (ArrayList)JSON.JsonDecode(loader.text);
				if (fileList == null)
				{
					mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherError, "file pather error format");
					StopCoroutine(mPatcherRoutine);
					yield return null;
				}
				// A version with no files is neither cached nor recorded, so it is fetched again
				// on the next run.
				if (fileList.Count == 0)
					continue;
				sourceList.Add(source , fileList);
				Hashtable loadData = new Hashtable();
				loadData.Add("version", (double)version);
				loadData.Add("source", source);
				loadData.Add("loaded", 0.0D);
				loadData.Add("maximum", (double)fileList.Count);
				localPatchList.Add(loadData);
			}
			// Walks both new and earlier entries, and skips finished ones, whose loaded has
			// reached maximum.
			foreach (Hashtable load in localPatchList)
			{
				string source = (string)load["source"];
				int loaded = (int)((double)load["loaded"]);
				int maximum = (int)((double)load["maximum"]);
				if (loaded >= maximum)
					continue;
				ArrayList fileList;
				// Entries from earlier runs have no cached list and fetch it again. If its length
				// no longer matches the stored maximum, progress restarts from zero.
				if (!sourceList.TryGetValue(source, out fileList))
				{
					loader = new WWW(url + "/file/" + source);
					yield return loader;
					if (!String.IsNullOrEmpty(loader.error))
					{
						mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherError, loader.error);
						StopCoroutine(mPatcherRoutine);
						yield return null;
					}
					
					fileList = (ArrayList)JSON.JsonDecode(loader.text);
					if (fileList == null)
					{
						mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherError, "file pather error format");
						StopCoroutine(mPatcherRoutine);
						yield return null;
					}
					if (fileList.Count != maximum)
					{
						maximum = fileList.Count;
						load["maximum"] = maximum;
						loaded = 0;
					}
				}
				mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherBegin, loaded, maximum);
				int index = 0;
				foreach (string path in fileList)
				{
					// Resumes partway. With loaded at 3, the first three paths are passed over and
					// downloading starts at the fourth.
					if (index++ < loaded)
						continue;
					int pos = path.LastIndexOf('/');
					string filename = pos == -1 ? path : path.Substring(pos + 1);
					// A path resolving outside the resource folder stops patching. Progress is
					// saved first, so the next run resumes at this file.
					if (!IsInsideFolder(system.GetResourcePath(), path))
					{
						load["loaded"] = loaded;
						system.WriteAllText(system.GetPatcherFilePath(), Libraries.JSON.JsonEncode(localPatchList));
						mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherError, "file pather error format");
						StopCoroutine(mPatcherRoutine);
						yield break;
					}
					loader = new WWW(dataUrl + "/" + path);
					
					// The WWW object is handed to listeners so they can follow this file's
					// download.
					mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherLoadingFileUpdate, filename, loader);
					yield return loader;
					if (!String.IsNullOrEmpty(loader.error))
					{
						load["loaded"] = loaded;
						system.WriteAllText(system.GetPatcherFilePath(), Libraries.JSON.JsonEncode(localPatchList));
						mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherError, loader.error);
						StopCoroutine(mPatcherRoutine);
						yield return null;
					}
					
					using(FileStream fs = system.CreateFileStream(system.GetResourcePath() + "/" + path))
					{
						fs.Write(loader.bytes, 0, loader.bytes.Length);
						fs.Flush();
						fs.Close();
					}
					loader.Dispose();
					++loaded;
					mBundle.Dispatch((int)SystemEvent.LoadControllerPatcherProgress, loaded, maximum);
				}
				load["loaded"] = loaded;
				system.WriteAllText(system.GetPatcherFilePath(), Libraries.JSON.JsonEncode(localPatchList));
			}
			mBundle.Dispatch((int)SystemEvent.LoadControllerLoadResource);
		}
		
		/// <summary>
		/// Resolves both paths to absolute form and requires the target to sit strictly under the
		/// folder. For base /res, a/b.png gives /res/a/b.png and passes, ../x gives /x and fails,
		/// and an empty path gives the folder itself and fails the length check. If GetFullPath
		/// throws, the result is false.
		/// </summary>
		private static bool IsInsideFolder(string basePath, string path)
		{
			try
			{
				string root = Path.GetFullPath(basePath + "/");
				// The trailing separator keeps a sibling such as /res2/x from matching the prefix
				// /res.
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
					root += Path.DirectorySeparatorChar;
				string full = Path.GetFullPath(basePath + "/" + path);
				return full.StartsWith(root, StringComparison.Ordinal) && full.Length > root.Length;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
