/*
 * Level-designer state that picks the road, ground and water textures on the material of the
 * object named BackgroundLevel. Each of the three selectors reads a list of texture names from a
 * config text asset. It applies the picked entry from the Backgrounds resources, or, when a full
 * path is typed, loads that image file from disk into the same shader slot. EnterState must fill
 * the lists first. DrawGUI then records the user's input each GUI pass, and the next Update
 * applies it, using previous-frame copies to decide when a file must be read again.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BgAndTileState : IDisposable, LevelDesigner.ILevelDesignerState
{
    Vector3 mBGPos = new Vector3();
    /// <summary>
    /// Each selector's name is used three ways: as the Backgrounds/&lt;name&gt;/ folder, in the
    /// Configs/BG&lt;name&gt;List asset, and as the key into ld.mTextures; the second argument is
    /// the material property it writes.
    /// </summary>
    TextureSelector mRoad = new TextureSelector("Road", "_TileTex");
    TextureSelector mGround = new TextureSelector("Ground", "_MainTex");
    TextureSelector mWater = new TextureSelector("Water", "_WaterTex");
    
    
    /// <summary>
    /// The three selectors are independent; each applies its own pending list or file choice on
    /// every call.
    /// </summary>
    public void Update(LevelDesigner ld)
    {
        mRoad.Update(ld);
        mGround.Update(ld);
        mWater.Update(ld);
    }
    
    /// <summary>
    /// One texture slot, holding its GUI state (list, selection, typed path) and the copies from
    /// the last Update that decide whether anything must be reloaded.
    /// </summary>
    private class TextureSelector : IDisposable
    {
        /// <summary>
        /// Holds the list item returned by SelectList; it is cast to string when applied, so only
        /// strings from mList belong here.
        /// </summary>
        private object mSelection;
        /// <summary>
        /// Last selection written to the material and to ld.mTextures; FillList sets it equal to
        /// mSelection when it finds the saved name, so entering the state counts as no change.
        /// </summary>
        private object mPreviousSelection;
        /// <summary>
        /// Set by the Reload button in DrawGUI and cleared after the next file load, forcing an
        /// unchanged path to be read again.
        /// </summary>
        private bool mReloadRequested;
        private WWW mFileDownloader;
        
        /// <summary>
        /// Keeps the file-loaded texture referenced while it is shown; it is dropped, followed by
        /// Resources.UnloadUnusedAssets, when a list texture replaces it.
        /// </summary>
        private Texture2D mTextureLoadedFromFile;
        
        private Vector2 mScrollbarPos = new Vector2(0,0);
        
        private ArrayList mList = new ArrayList();
        
        private string mName = string.Empty;
        
        private string mTextureName = string.Empty;
        
        /// <summary>
        /// Value of mFileName at the end of the last Update, so a path edit triggers exactly one
        /// load.
        /// </summary>
        private string mPreviousFileName = string.Empty;
        
        /// <summary>
        /// Path typed in the FullPath field; empty means the list selection drives the texture.
        /// </summary>
        private string mFileName = string.Empty;
        
        public TextureSelector(string name, string textureName)
        {
            this.mName = name;
            this.mTextureName = textureName;
        }
        
        /// <summary>
        /// An empty path selects the list; any other path selects the file. Storing
        /// mPreviousFileName afterwards is what makes the next call see the path as unchanged.
        /// </summary>
        public void Update(LevelDesigner ld)
        {
            if(mFileName.Length == 0)
            {
                SetSelectedTexture(ld);
            }
            else
            {
                SetTexboxTexture(ld);
            }
            mPreviousFileName = mFileName;
        }
        
        /// <summary>
        /// Writes the list entry to the material and to ld.mTextures under this slot's name, then
        /// releases any texture that came from a file.
        /// </summary>
        private void AssignSelectedTexture(LevelDesigner ld)
        {
            ChangeTexture((string)(mSelection), ld); 
            ld.mTextures[this.mName] =((string)(mSelection));
            mPreviousSelection = mSelection;
            if(mTextureLoadedFromFile != null)
            {
                mTextureLoadedFromFile = null;
                Resources.UnloadUnusedAssets();
            }
        }
        
        /// <summary>
        /// Only called when mFileName is empty, so the second test always holds and the list
        /// texture is reapplied on every Update.
        /// </summary>
        private void SetSelectedTexture(LevelDesigner ld)
        {
            if(mPreviousSelection != mSelection || 
                mFileName.Length == 0)
            {
                AssignSelectedTexture(ld);
            }
        }
        
        private void SetTextureFromFile()
        {
            if(this.mReloadRequested ||
                mPreviousFileName != mFileName)
            {
                string filePath = "file://" + this.mFileName;
                this.mFileDownloader = new WWW (filePath);
                // Polls until the request finishes, so the current frame waits for the file read.
                while (!this.mFileDownloader.isDone){}
                if(this.mFileDownloader.texture != null)
                {
                    GameObject go = GameObject.Find("BackgroundLevel");
                    // The slot's texture scale is captured before the swap and restored after it,
                    // so the file image keeps the same tiling as the texture it replaces.
                    Vector2 backgroundScale = go.GetComponent<Renderer>().material.GetTextureScale(mTextureName);
                    go.GetComponent<Renderer>().material.SetTexture(mTextureName, this.mFileDownloader.texture);
                    go.GetComponent<Renderer>().material.SetTextureScale(mTextureName, backgroundScale);
                    mTextureLoadedFromFile = this.mFileDownloader.texture;
                }
                // The downloader is released and the flag cleared even when no texture came back,
                // so a failed load is not retried until the path changes or Reload is pressed.
                this.mFileDownloader.Dispose();
                this.mFileDownloader = null;
                this.mReloadRequested = false;
            }
        }
        
        private void SetTexboxTexture(LevelDesigner ld)
        {
            // While the typed path names no existing file, the list texture stays applied.
            bool exists = File.Exists(this.mFileName);
            if(exists)
            {
                SetTextureFromFile();
            }
            else
            {
                AssignSelectedTexture(ld);
            }
        }
        
        /// <summary>
        /// Loads Backgrounds/&lt;slot name&gt;/&lt;entry&gt;, e.g. Backgrounds/Road/&lt;entry&gt;
        /// for the road slot; if the asset does not load, the material is left unchanged.
        /// </summary>
        public void ChangeTexture(string newBG, LevelDesigner ld)
        {
            GameObject BackgroundLevel = GameObject.Find("BackgroundLevel");
            string bgPath = string.Format("Backgrounds/{0}/{1}", mName, newBG); 
            Texture bg = AssetLoader.Load<Texture> (bgPath);
            if(bg != null)
            {
                BackgroundLevel.GetComponent<Renderer>().material.SetTexture(mTextureName, bg);
            }
        }
        
        /// <summary>
        /// Draws at offsetY and returns a fixed height of 180 so the caller can stack the next
        /// selector below.
        /// </summary>
        public int DrawGUI(int offsetY, LevelDesigner ld)
        {
            
            GUI.Label(new Rect(0, offsetY, 140, 20), mName + ":");
            GUILayout.BeginArea(new Rect(0, offsetY + 20, 300, 130));    
            
            mScrollbarPos = GUILayout.BeginScrollView(mScrollbarPos, false, true,
                    GUILayout.Width(300), GUILayout.Height(100));  
            
            mSelection = SelectList.CreateSelectList(mList, mSelection, SelectList.RegStyle, SelectList.SelectedStyle);

            GUILayout.EndScrollView();
            
            // An edited path is only applied at the next Update.
            mFileName = GuiUtils.BuildTextLabelPair("FullPath", mFileName, GUILayout.MaxWidth(235));
            
            GUILayout.EndArea();
            
            // Reload is shown only when the path has not changed since the last Update and names
            // an existing file.
            if(this.mFileName == mPreviousFileName && 
                File.Exists(this.mFileName))
            {
                if(GUI.Button(new Rect(250, offsetY + 150, 50, 20), "Reload"))
                {
                    this.mReloadRequested = true;
                }
            }
            return 180;
        }
        
        /// <summary>
        /// Rebuilds mList with one entry per non-empty line of the Configs/BG&lt;name&gt;List asset
        /// and preselects the entry equal to ld.mTextures[name]; with no match the earlier
        /// selection stays as it was.
        /// </summary>
        public void FillList(LevelDesigner ld)
        {
            this.mList.Clear();
            
            TextAsset textFile = AssetLoader.Load<TextAsset>("Configs/BG" + mName + "List"); 
            // The asset text is encoded as UTF-8 bytes so a StreamReader can split it into lines.
            MemoryStream textStream = new MemoryStream(StrToByteArray(textFile.text));
            
            using (StreamReader sr = new StreamReader(textStream))
            {
                string fileName; 
                while ((fileName = sr.ReadLine()) != null)
                {
                    if(!string.IsNullOrEmpty(fileName))
                    {
                        this.mList.Add(fileName);
                        if(string.Compare((string)ld.mTextures[this.mName], fileName) == 0)
                        {
                            mSelection = fileName;
                            mPreviousSelection = mSelection;
                        }
                    }
                }
            }
        }
        
        private static byte[] StrToByteArray(string str)
        {
            System.Text.UTF8Encoding encoding=new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }
        
        ~TextureSelector()
        {
            Dispose(false);
        }
        
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);        
        }
        
        /// <summary>
        /// Only an explicit Dispose frees the downloader; the finalizer passes false and touches no
        /// other managed object.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(disposing && this.mFileDownloader != null)
            {
                this.mFileDownloader.Dispose();
                this.mFileDownloader = null;
            }
        }
    }
    
    /// <summary>
    /// horizontalOffset is used as the running y offset of the stacked selectors: 0, then 180, then
    /// 360.
    /// </summary>
    public void DrawGUI(LevelDesigner ld)
    {
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 90, 900, 550));
        
        int horizontalOffset = 0;
        horizontalOffset += mRoad.DrawGUI ( horizontalOffset, ld);
        horizontalOffset += mGround.DrawGUI( horizontalOffset, ld);
        horizontalOffset += mWater.DrawGUI( horizontalOffset, ld);
        
        GUILayout.EndArea();
        
        
        // A separate area below the selectors, 605 pixels under the docking point, reloads the
        // road and water masks of ld.mParams.mLevelToLoad.
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y +605, 180, 150));
        if(GUILayout.Button("Reload Road/Water Mask"))
        {
           LevelElementFactory.LoadMaskFromSVN("Road", ld.mParams.mLevelToLoad);
           LevelElementFactory.LoadMaskFromSVN("Water", ld.mParams.mLevelToLoad);
        }
        GUILayout.EndArea();
    }
    
    /// <summary>
    /// Filling the lists also preselects the textures stored in ld.mTextures, so the GUI shows the
    /// current choices on entry.
    /// </summary>
    public void EnterState(LevelDesigner ld)
    {
        this.mRoad.FillList(ld);
        this.mGround.FillList(ld);
        this.mWater.FillList(ld);
        mBGPos.x=512f;
        mBGPos.y= -512f;
        mBGPos.z=0f;
    }
    
    public void LeaveState(LevelDesigner ld)
    {

    }
    
    ~BgAndTileState()
    {
        Dispose(false);
    }
    
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);        
    }
    
    /// <summary>
    /// Each selector is disposed once; nulling the fields turns a second Dispose into a no-op.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if(disposing)
        {
            if(mRoad != null)
            {
                this.mRoad.Dispose();
                this.mRoad = null;
            }
            if(mGround != null)
            {
                this.mGround.Dispose();
                this.mGround = null;
            }
            if(mWater != null)
            {
                this.mWater.Dispose();
                this.mWater = null;
            }
        }
    }
}
