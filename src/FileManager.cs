using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Every path sits under MyDocuments/BFO2. Folder getters create missing folders on each call; file
/// getters create only the parent folder, never the file.
/// </summary>
public class FileManager : MonoBehaviour {
	
	public static string folderRoot = "BFO2";//Folder with all save files
	public static string folderData = "Data";//Folder with sub folders for various data
	public static string folderDataKeys = "Keys";//Folder with keys for save files
	public static string folderDataLogs = "Logs";//Folder with error logs
	public static string folderDataSaves = "Saves";//Folder with player saves
	public static string folderEditor = "Editor";//Folder with editor files
	public static string folderEditorLevels = "Levels";//Folder with created levels
	public static string folderEditorSaves = "Saves";//Folder with editor saved games
	public static string folderShared = "Shared";//Folder with shared courses
	public static string folderSharedLevels = "Levels";//Folder with shared levels
	public static string folderSharedSaves = "Saves";//Folder with shared saved games
	public static string fileExtension = "bfo2";//File extension for save files
	/// <summary>
	/// Data.xml and Progress.xml names repeat across root, Editor and Shared, so only the folder
	/// tells these files apart.
	/// </summary>
	public static string fileData = "Data.xml";//File with list of downloadable courses
	public static string fileGameKey = "GameKey.txt";//File with game key nonce
	public static string fileProgress = "Progress.xml";//File with player progress
	public static string fileSettings = "Settings.xml";//File with game settings
	public static string fileEditorData = "Data.xml";//File with list of valid editor files
	public static string fileSharedData = "Data.xml";//File with list of available shared files
	public static string fileSharedProgress = "Progress.xml";//File with player progress for shared courses

	public static string GetFolderRoot(){
		string path = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile)+"/",folderRoot);
		// Every nested getter goes through here, so the root is created before any subfolder.
		CreateDirectoryIfMissing(path);
		return path;
	}
	public static string GetFolderData(){
		string path = Path.Combine(GetFolderRoot(), folderData);
		CreateDirectoryIfMissing(path);
		return path;
	}
	public static string GetFolderDataKeys(){
		string path = Path.Combine(GetFolderData(), folderDataKeys);
		CreateDirectoryIfMissing(path);
		return path;
	}
	public static string GetFolderDataLogs(){
		string path = Path.Combine(GetFolderData(), folderDataLogs);
		CreateDirectoryIfMissing(path);
		return path;
	}
	public static string GetFolderDataSaves(){
		string path = Path.Combine(GetFolderData(), folderDataSaves);
		CreateDirectoryIfMissing(path);
		return path;
	}
	public static string GetFolderEditor(){
		string path = Path.Combine(GetFolderRoot(), folderEditor);
		CreateDirectoryIfMissing(path);
		return path;
	}
	public static string GetFolderEditorLevels(){
		string path = Path.Combine(GetFolderEditor(), folderEditorLevels);
		CreateDirectoryIfMissing(path);
		return path;
	}
	/// <summary>
	/// An empty subFolder returns the Saves folder itself; a non-empty one is created below it.
	/// Null is not allowed, since Path.Combine throws on it.
	/// </summary>
	public static string GetFolderEditorSaves(string subFolder = ""){
		string path = Path.Combine(GetFolderEditor(), folderEditorSaves);
		CreateDirectoryIfMissing(path);
		if (subFolder != string.Empty){
			path = Path.Combine(path, subFolder);
			CreateDirectoryIfMissing(path);
		}
		return path;
	}
	public static string GetFolderShared(){
		string path = Path.Combine(GetFolderRoot(), folderShared);
		CreateDirectoryIfMissing(path);
		return path;
	}
	public static string GetFolderSharedLevels(){
		string path = Path.Combine(GetFolderShared(), folderSharedLevels);
		CreateDirectoryIfMissing(path);
		return path;
	}
	/// <summary>
	/// Same subFolder rule as GetFolderEditorSaves.
	/// </summary>
	public static string GetFolderSharedSaves(string subFolder = ""){
		string path = Path.Combine(GetFolderShared(), folderSharedSaves);
		CreateDirectoryIfMissing(path);
		if (subFolder != string.Empty){
			path = Path.Combine(path, subFolder);
			CreateDirectoryIfMissing(path);
		}
		return path;
	}
	public static string GetFileData(){
		return Path.Combine(GetFolderRoot(), fileData);
	}
	public static string GetFileGameKey(){
		string path = Path.Combine(GetFolderRoot(), fileGameKey);
		return path;
	}
	public static string GetFileProgress(){
		return Path.Combine(GetFolderRoot(), fileProgress);
	}
	public static string GetFileSettings(){
		return Path.Combine(GetFolderRoot(), fileSettings);
	}
	public static string GetFileEditorData(){
		return Path.Combine(GetFolderEditor(), fileEditorData);
	}
	public static string GetFileSharedData(){
		return Path.Combine(GetFolderShared(), fileSharedData);
	}
	public static string GetFileSharedProgress(){
		return Path.Combine(GetFolderShared(), fileSharedProgress);
	}
	public static string BuildFilePath(string Folder, string file){
		return Path.Combine(Folder, file);
	}
	/// <summary>
	/// Appends the save extension, e.g. ("Levels", "Map1") gives Levels/Map1.bfo2; a name already
	/// ending in .bfo2 gets it twice.
	/// </summary>
	public static string BuildLevelFilePath(string Folder, string file){
		return Path.Combine(Folder, file+"."+fileExtension);
	}
	/// <summary>
	/// CreateDirectory also builds missing parent folders and does nothing for existing ones, so
	/// the check only skips the call.
	/// </summary>
	public static void CreateDirectoryIfMissing(string path){
		if (!Directory.Exists(path)){
			Directory.CreateDirectory(path);
		}
	}
}
