/*
 * Start-up menu of the level designer. Unless running without network, it checks out or updates
 * the SVN working copy under the current directory. It then lists the numbered level files in
 * SVN/Levels with their lock owners and shows a version string read from Configs/Version. OnGUI
 * lets the user pick a level and load, test, add, delete or renumber it; loading stores the choice
 * in the ParamObject's ParamsObject, adds a LevelDesigner component and switches to the
 * LevelLoader scene. Add, delete, rename and swap change files on disk and then add, delete or
 * commit them through SVNUtils, relying on mLevelList being sorted by number.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class LevelDesignerMenu : MonoBehaviour
{
    /// <summary>
    /// One list entry: the level number taken from the file name and, when the file is locked, the
    /// owner text from the lock report.
    /// </summary>
    private class LevelObject
    {
        public int mLevel; 
        public bool mIsLocked;
        public string mOwners = string.Empty;

        public LevelObject(int level)
        {
            mLevel = level;
        }

        public override string ToString()
        {
            // E.g. level 7 locked with owner text X gives "Level 7 (X)"; unlocked it gives "Level
            // 7".
            return "Level " + mLevel + ((this.mIsLocked)?(" (" + this.mOwners + ")" ):string.Empty);
        }
    }

    Vector2 mScrollbarPos = new Vector2(0,0);
    /// <summary>
    /// Count of entries in mLevelList, kept in step by hand in UpdateLevelsList, AddLevel and
    /// RemoveLevel.
    /// </summary>
    int mLevelCount = 0;
    string mFilePath = string.Empty;
    ArrayList mLevelList = new ArrayList();
    /// <summary>
    /// Parallel with mOwners: mOwners[i] is the owner text for file name mLockedFiles[i].
    /// </summary>
    List<string> mLockedFiles= new List<string>();
    List<string> mOwners= new List<string>();
    /// <summary>
    /// Selected LevelObject from mLevelList, or null after a delete.
    /// </summary>
    object mLevelSelection;
    string mVersion = string.Empty;
 
    /// <summary>
    /// Checks out the SVN data when the SVN folder is missing, otherwise updates it; failures are
    /// only logged, so the menu still lists whatever local files exist.
    /// </summary>
    public void Start()
    {
        SelectList.SetStyles();
        string error = string.Empty;

        if(!CommandLineArguments.isNoNetwork())
        {
            if (!Directory.Exists(System.Environment.CurrentDirectory + "/SVN"))
            {
                error = string.Empty;
                if(!SVNUtils.CheckoutSvnDatas(out error))
                {
                    if(error!= null)
                    {
                        Debug.LogError(error);
                    }
                    Debug.LogError("Levels were not updated");
                }
            }
            else
            {
                error = string.Empty;

                if(!SVNUtils.UpdateSvnDatas(out error))
                {
                    if(error!= null)
                    {
                        Debug.LogError(error);
                    }
                    Debug.LogError("Levels were not updated");
                }
            }
        }

        UpdateLevelsList();
        
        // The list is sorted, so the default selection is the lowest-numbered level.
        if(mLevelCount >= 1 )
        {
            mLevelSelection = mLevelList[0];
        }

        LoadVersion();
    }

    private void LoadVersion()
    {
        mVersion = "Version: ";
        TextAsset file = AssetLoader.Load<TextAsset>("Configs/Version");
        List<Node> configNodeList = new List<Node>();
        if(file != null)
        {
            configNodeList = ConfigManager.getConfig(file);
        }

        foreach(Node root in configNodeList)
        {
            switch(root.name)
            {
                case "MAJOR":
                    mVersion+=((ValueNode)root).value;
                    mVersion+= ".";
                    break;
                    
                case "MINOR":
                    mVersion+=((ValueNode)root).value;
                    mVersion+= ".";
                    break;
                    
                case "SVN_REVISION":
                    mVersion+=((ValueNode)root).value;
                    mVersion+= ".";
                    break;
                
                case "ASSET_SERVER_REVISION":
                    mVersion+=((ValueNode)root).value;
                    break;
                
            }
        }
    }

    /// <summary>
    /// Rebuilds the list from disk. The text before the first dot of each *.txt file must parse as
    /// an integer: 12.txt gives level 12, while a name such as 12_tmp.txt throws in int.Parse and
    /// is skipped by the empty catch.
    /// </summary>
    void UpdateLevelsList()
    {
        mLockedFiles.Clear();
        mOwners.Clear();
        mLevelList.Clear();
        mLevelCount = 0;
        
        if(!CommandLineArguments.isNoNetwork())
        {
            string error = string.Empty;
            // Owners are appended to mOwners inside GetLockedFiles, so both lists share indices
            // after this call.
            mLockedFiles = GetLockedFiles(out error);
        }

        DirectoryInfo di = new DirectoryInfo(System.Environment.CurrentDirectory+"/SVN/Levels/");
        
        if (!di.Exists)
        {
            Debug.LogError("Cannot find level directory..." + di.FullName + "  Exiting");
            Application.Quit();
            return;
        }
        FileInfo[] rgFiles = di.GetFiles("*.txt");
        
        foreach (FileInfo fi in rgFiles)
        {
            try
            {
                LevelObject lo = new LevelObject(int.Parse(fi.Name.Split(new char[]{'.'})[0],CultureInfo.InvariantCulture));
                // Locks are matched by bare file name such as "12.txt", the same form
                // GetLockedFiles returns.
                if(mLockedFiles.Contains(fi.Name))
                {
                    lo.mOwners= mOwners[mLockedFiles.IndexOf(fi.Name)];
                    lo.mIsLocked = true;
                }
                mLevelList.Add(lo);
                mLevelCount++;    
            }
            catch (System.Exception )
            {
                
            }
        }
        // Sorting by number lets AddLevel take the last entry as the highest level and MoveLevel
        // treat list neighbours as the next lower or higher numbers.
        mLevelList.Sort(new LevelObjectComparer());
    }
    /// <summary>
    /// Orders entries by mLevel ascending; both arguments must be LevelObject.
    /// </summary>
    private class LevelObjectComparer : IComparer
    {
        public int Compare(  object x, object y  )
        {
            if(((LevelObject)x).mLevel > ((LevelObject)y).mLevel)
            {
                return 1;
            }
            else if(((LevelObject)x).mLevel < ((LevelObject)y).mLevel)
            {
                return -1;
            }
            else 
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Parses the lock report line by line: each non-blank line is split on ':' into file name and
    /// owner, e.g. "5.txt:X" adds "5.txt" to the result and "X" to mOwners. On failure the message
    /// is logged and an empty list is returned.
    /// </summary>
    List<string> GetLockedFiles(out string message)
    {
        List<string> lockedFiles = new List<string>();
        message = string.Empty;
        if (!SVNUtils.GetLockedFiles(out message))
        {
            if(message!= null)
            {
                Debug.LogError(message);
            }
            Debug.LogError("Levels were not updated");
        }
        else
        {
            string[] rgDividedMessages = message.Split(new char[]{'\n'});
            for(int i = 0; i < rgDividedMessages.Length; i++)
            {
                if(rgDividedMessages[i].Trim() != string.Empty)
                {
                    lockedFiles.Add(rgDividedMessages[i].Trim().Split(new char[]{':'})[0]);
                    mOwners.Add(rgDividedMessages[i].Trim().Split(new char[]{':'})[1]);
                }
            }
        }
        return lockedFiles;
    }
    /// <summary>
    /// Drawn on every GUI event at fixed screen coordinates. Load, Test, Add and the file row are
    /// always shown; Delete, Move Up, Move Down and the version label only when network use is
    /// allowed.
    /// </summary>
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(1050, 80, 125, 550));
        mScrollbarPos = GUILayout.BeginScrollView(mScrollbarPos, false, true,
                GUILayout.Width(120), GUILayout.Height(470));  

        mLevelSelection  = SelectList.CreateSelectList(mLevelList, mLevelSelection, SelectList.RegStyle, SelectList.SelectedStyle);

        GUILayout.EndScrollView();        
        GUILayout.EndArea();

        if(GUI.Button(new Rect(1200, 80, 100, 20), new GUIContent("Load")))
        {
            // Marks the chosen number as a built-in level on the ParamsObject, then adds the
            // LevelDesigner component before switching to the LevelLoader scene.
            GameObject go = GameObject.Find("ParamObject");
            go.GetComponent<ParamsObject>().mLevelToLoad = ((LevelObject)mLevelSelection).mLevel;
            go.GetComponent<ParamsObject>().mLoadedFromBuiltInLevel = true;
            GameObject LevelDesigner = GameObject.Find("LevelDesigner");
            LevelDesigner.AddComponent<LevelDesigner>();
            Application.LoadLevel("LevelLoader");
        }
        
        if(GUI.Button(new Rect(1200, 110, 100, 20), new GUIContent("Test")))
        {
            if(mLevelSelection != null)
            {
                LevelDesigner.TestLevel( ((LevelObject)mLevelSelection).mLevel);
            }
        }

        
        if(GUI.Button(new Rect(1200, 500, 100, 20), new GUIContent("Add Level")))
        {
            AddLevel();
        }

        if (!CommandLineArguments.isNoNetwork())
        {
            if(GUI.Button(new Rect(1200, 530, 100, 20), new GUIContent("Delete Level")))
            {
                if(mLevelSelection != null)
                {
                    RemoveLevel();
                }
            }

            if(GUI.Button(new Rect(1200, 270, 100, 20), new GUIContent("Move Up")))
            {
                if(mLevelSelection != null)
                {
                    MoveLevel(-1);
                }
            }

            if(GUI.Button(new Rect(1200, 300, 100, 20), new GUIContent("Move Down")))
            {
                if(mLevelSelection != null)
                {
                    MoveLevel(1);
                }
            }

            GUI.Label(new Rect(1060, 700, 200, 20), mVersion);
        }
        
        // The file row sits at y = startY + 40 = 590, with startY equal to startX.
        int horizontalOffset = 40;
        int height = 20; int width = 80;
        int startX = 550;
        int startY = startX;
        
        mFilePath =  GUI.TextField(new Rect(1170, startY + horizontalOffset, width, height),
                                                                mFilePath);
        // The typed name is taken without extension; ".txt" is appended, so typing "mylevel"
        // requests mylevel.txt.
        if(GUI.Button(new Rect(1000, startY + horizontalOffset, width*2, height), "Load From File : "))
        {
            GameObject go = GameObject.Find("ParamObject");
            go.GetComponent<ParamsObject>().mLoadLevelFromLocalFile = true;
            go.GetComponent<ParamsObject>().mFilePath = mFilePath + ".txt";
            GameObject LevelDesigner = GameObject.Find("LevelDesigner");
            LevelDesigner.AddComponent<LevelDesigner>();
            Application.LoadLevel("LevelLoader");
        }
    }

    /// <summary>
    /// Moves the selection one number lower (-1) or higher (+1), doing nothing at either end of the
    /// list.
    /// </summary>
    private void MoveLevel(int direction)
    {
        int selectedIndex = mLevelList.IndexOf(mLevelSelection);
        
        if((direction == 1 && selectedIndex == mLevelList.Count -1) || (direction == -1 && selectedIndex == 0))
        {
            return;
        }
        
        int secondaryLevel = selectedIndex + direction;
        
        
        
        // If the neighbour is not the adjacent number, the level is renamed into the gap and keeps
        // its index. Example: levels 3 and 5 with 3 selected and Move Down: 5 > 3 + 1, so 3
        // becomes 4. With 3 and 4, the two swap instead.
        if(((direction == 1 && ((LevelObject)mLevelList[secondaryLevel]).mLevel > ((LevelObject)mLevelSelection).mLevel + direction )) || 
            (direction == -1 &&  ((LevelObject)mLevelList[secondaryLevel]).mLevel < ((LevelObject)mLevelSelection).mLevel+ direction))
        {
            secondaryLevel = selectedIndex;
            
            RenameLevel(selectedIndex, ((LevelObject)mLevelSelection).mLevel + direction);
        }
        else
        {
            // A swap is refused when the neighbour is locked, and the list is not rebuilt.
            if(((LevelObject)mLevelList[secondaryLevel]).mIsLocked)
            {
                Debug.LogError("Cannot move a level with a lock on it.  PLease, remove the and try again");
                return;
            }
            SwapLevels(selectedIndex, secondaryLevel);
        }
        // The list is rebuilt from disk, and the selection is set to the index the moved content
        // now occupies: the same index after a rename, the neighbour's index after a swap.
        UpdateLevelsList();
        mLevelSelection = mLevelList[secondaryLevel];
    }

    /// <summary>
    /// Moves both the level text file and its road mask png from the old number to the new one,
    /// then commits the level and road files under both numbers. The result of each SVNUtils call
    /// is ignored.
    /// </summary>
    private void RenameLevel(int selectedIndex, int newLevelID)
    {
        string message = string.Empty;
    
        int oldLevelID = ((LevelObject)mLevelList[selectedIndex]).mLevel;
        
        string currentFile = System.Environment.CurrentDirectory+"/SVN/Levels/" +
                                    oldLevelID+".txt";
        string destinationFile = System.Environment.CurrentDirectory+"/SVN/Levels/" +
                                    newLevelID+".txt";
        
        
        if(!SVNUtils.MoveFile(currentFile, destinationFile, out message))
        {
        }
        
        currentFile = System.Environment.CurrentDirectory+"/SVN/RoadMasks/" +
                                    oldLevelID+".png";
        destinationFile = System.Environment.CurrentDirectory+"/SVN/RoadMasks/" +
                                    newLevelID+".png";
        
        if(!SVNUtils.MoveFile(currentFile, destinationFile, out message))
        { 
        }

        if(!SVNUtils.CommitLevel(newLevelID, out message, "Level Moved"))
        {
        }

        if(!SVNUtils.CommitLevel(oldLevelID, out message, "Level Moved"))
        {
        }

        if(!SVNUtils.CommitRoad(newLevelID, out message, "Level Moved"))
        {
        }

        if(!SVNUtils.CommitRoad(oldLevelID, out message, "Level Moved"))
        {
        }

    }
    
    /// <summary>
    /// Exchanges two numbers through a temporary name for both .txt and .png. E.g. swapping 4 and
    /// 5: 4.txt goes to 4_tmp.txt, then 5.txt to 4.txt, then 4_tmp.txt to 5.txt. The temporary step
    /// frees name A before B moves into it.
    /// </summary>
    private void SwapLevels(int indexA, int indexB)
    {
        string message = string.Empty;
        
        int levelA = ((LevelObject)mLevelList[indexA]).mLevel;
        int levelB = ((LevelObject)mLevelList[indexB]).mLevel;
        
        string currentFile = System.Environment.CurrentDirectory+"/SVN/Levels/" +
                                    levelA+".txt";
        string temporaryFile = System.Environment.CurrentDirectory+"/SVN/Levels/" +
                                    levelA+"_tmp.txt";
        if(!SVNUtils.MoveFile(currentFile, temporaryFile, out message))
        { 
        }
        
        currentFile = System.Environment.CurrentDirectory+"/SVN/RoadMasks/" +
                                    levelA+".png";
        temporaryFile = System.Environment.CurrentDirectory+"/SVN/RoadMasks/" +
                                    levelA+"_tmp.png";
        if(!SVNUtils.MoveFile(currentFile, temporaryFile, out message))
        {
        }
        
        currentFile = System.Environment.CurrentDirectory+"/SVN/Levels/" +
                                    levelB+".txt";
        string destinationFile = System.Environment.CurrentDirectory+"/SVN/Levels/" +
                                    levelA+".txt";
        if(!SVNUtils.MoveFile(currentFile, destinationFile, out message))
        {
        }
        
        currentFile = System.Environment.CurrentDirectory+"/SVN/RoadMasks/" +
                                    levelB+".png";
        destinationFile = System.Environment.CurrentDirectory+"/SVN/RoadMasks/" +
                                    levelA+".png";
        if(!SVNUtils.MoveFile(currentFile, destinationFile, out message))
        {
        }
        
        currentFile = System.Environment.CurrentDirectory+"/SVN/Levels/" +
                                    levelA+"_tmp.txt";
        destinationFile = System.Environment.CurrentDirectory+"/SVN/Levels/" +
                                    levelB+".txt";
        if(!SVNUtils.MoveFile(currentFile, destinationFile, out message))
        {
        }
        
        currentFile = System.Environment.CurrentDirectory+"/SVN/RoadMasks/" +
                                    levelA+"_tmp.png";
        destinationFile = System.Environment.CurrentDirectory+"/SVN/RoadMasks/" +
                                    levelB+".png";
        if(!SVNUtils.MoveFile(currentFile, destinationFile, out message))
        {
        }

        // All four paths are committed with the same message; failures are not reported.
        if(!SVNUtils.CommitLevel(levelA, out message, "Level Moved"))
        {
        }

        if(!SVNUtils.CommitLevel(levelB, out message, "Level Moved"))
        {
        }
        
        if(!SVNUtils.CommitRoad(levelA, out message, "Level Moved"))
        {
        }
        
        if(!SVNUtils.CommitRoad(levelB, out message, "Level Moved"))
        {
        }
    }

    /// <summary>
    /// Removes the entry from the list first and still reads mLevelSelection afterwards for its
    /// number. It deletes and commits the level file and then the road mask, logging each failure
    /// and carrying on, and clears the selection only at the end.
    /// </summary>
    void RemoveLevel()
    {
        mLevelList.Remove(mLevelSelection);
        mLevelCount--;
        string error = string.Empty;
        if (!SVNUtils.DeleteLevel(((LevelObject )mLevelSelection).mLevel, out error))
        {
            if(error!= null)
            {
                Debug.LogError(error);
            }
            Debug.LogError("Level were not deleted");
            
        }
        
        if(!CommandLineArguments.isNoNetwork() && !SVNUtils.CommitLevel(((LevelObject )mLevelSelection).mLevel, out error, "Level Removed"))
        {
            if(error!= null)
            {
                Debug.LogError(error);
            }
            Debug.LogError("Level were not commited");
        }
        
        
        if (!SVNUtils.DeleteRoad(((LevelObject )mLevelSelection).mLevel, out error))
        {
            if(error!= null)
            {
                Debug.LogError(error);
            }
            Debug.LogError("Road were not deleted");
        }
        
        if(!CommandLineArguments.isNoNetwork() && !SVNUtils.CommitRoad(((LevelObject )mLevelSelection).mLevel, out error, "Road Removed"))
        {
            if(error!= null)
            {
                Debug.LogError(error);
            }
            Debug.LogError("Road were not commited");
        }
        mLevelSelection = null;
    }

    void AddLevel()
    {
        TextAsset levelTemplate = AssetLoader.Load<TextAsset> ("Levels/LevelTemplate");

        // The list is sorted, so the new number is the highest existing one plus one, or 1 when
        // the list is empty; e.g. levels 1, 2 and 5 give 6.
        int currentLevelId = ((mLevelCount > 0) ? ((LevelObject)mLevelList[mLevelCount-1]).mLevel : 0)+1;
        mLevelCount++; 
        string fileName = "SVN/Levels/" + currentLevelId + ".txt";
        TextWriter text = new StreamWriter(fileName);
        text.NewLine = "\r\n";
        text.Write(levelTemplate.text);
        text.Close();
        
        // Appending keeps the list sorted, because the new number is the largest.
        mLevelList.Add(new LevelObject(currentLevelId));
        
        // The new level's road mask starts as a copy of no-road.png under the new number.
        File.Copy(System.Environment.CurrentDirectory+"/SVN/RoadMasks/no-road.png",
                    System.Environment.CurrentDirectory + 
                    "/SVN/RoadMasks/" + currentLevelId + ".png");
        
        string error = string.Empty;

        // Both files are added to SVN even without network; only the commits are skipped then.
        if(!SVNUtils.AddLevel(currentLevelId, out error))
        {
            if(error!= null)
            {
                Debug.LogError(error);
            }
            Debug.LogError("Leves were not added");
        }
        
        if(!CommandLineArguments.isNoNetwork() && !SVNUtils.CommitLevel(currentLevelId, out error, "Level Added"))
        {
            if(error!= null)
            {
                Debug.LogError(error);
            }
            Debug.LogError("Level were not commited");
        }
        
        
        error = string.Empty;
        if (!SVNUtils.AddRoad(currentLevelId, out error))
        {
            if(error!= null)
            {
                Debug.LogError(error);
            }
            Debug.LogError("Road were not added");
            
        }
        
        if(!CommandLineArguments.isNoNetwork() && !SVNUtils.CommitRoad(currentLevelId, out error, "Road Added"))
        {
            if(error!= null)
            {
                Debug.LogError(error);
            }
            Debug.LogError("Road were not commited");
        }
    }
}
