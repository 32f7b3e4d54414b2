/*
 * A level-editor state for decoration sprites that lets the user browse, filter, select, move,
 * relayer, clone, change the image of, and delete them. EnterState wraps each sprite of the
 * designer's mDecorList in a SpriteStringPair with a DecorHandler, and fills the sprite-name list
 * from several sprite sheets. DrawGUI only records requests (New, Delete, layer buttons, list
 * picks) in fields. Update then acts on them, rebuilds the selection when it differs from last
 * frame's, handles arrow-key nudges and cloning, and cycles overlapping decorations with
 * Ctrl+wheel. Any add or remove must touch both ld.mDecorList and the local pair list, then
 * refilter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class DecorationPlacementState : LevelDesigner.ILevelDesignerState
{
    #region Decor
    /// <summary>
    /// List entry pairing a decoration sprite with its label; ToString returns the label, and
    /// UpdateFilter and FindSpriteStringPairInDecorList match against mString.
    /// </summary>
    public class SpriteStringPair
    {
        public string mString;
        public Sprite mSprite;

        public SpriteStringPair(Sprite sp, string s)
        {
            mSprite = sp;
            mString = s;
        }

        public override string ToString()
        {
            return mString;
        }
    }

    /// <summary>
    /// Orders sprites by ascending GetZ, so Z values 3, 1, 2 sort to 1, 2, 3; equal Z returns 0,
    /// which leaves their relative order to List.Sort.
    /// </summary>
    public class SpriteZSorter : IComparer<Sprite>
    {
        public int Compare(Sprite a, Sprite b)
        { 
            if(a.GetZ() < b.GetZ())
            {
                return -1;
            }
            else if(a.GetZ() > b.GetZ())
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// The SpriteStringPair chosen in the decor list, typed object because SelectList returns
    /// object; null means nothing is selected.
    /// </summary>
    private object mDecorSelection;
    private string mSelectedDecorationPosX = string.Empty;
    private string mSelectedDecorationPosY = string.Empty;
    /// <summary>
    /// Name picked in the Sprite list. It is compared as object with mPreviousDecorationSpriteName,
    /// so == is reference equality and only the same string instance counts as unchanged.
    /// </summary>
    private object mSelectedDecorationSpriteName = string.Empty; 
    private object mPreviousDecorationSpriteName = null;
    /// <summary>
    /// mDecorSelection as it was after the last Update; a difference from it triggers
    /// ClearSelection plus CreateNewSelection.
    /// </summary>
    private object mPreviousFrameDecorSelection = null;
    private string mSelectedDecorationLayer = string.Empty;
    private Vector2 mScrollbarPos = new Vector2(0,0);
    private Vector2 mSpriteScrollBarPos = new Vector2(0, 0);
    /// <summary>
    /// mDecorList holds every pair, and mFilteredDecorList holds the subset whose label matches
    /// mCurrentFilter, which is what the list shows.
    /// </summary>
    private ArrayList mDecorList = new ArrayList();
    private ArrayList mFilteredDecorList = new ArrayList();
    /// <summary>
    /// Reused buffer for the decorations hit by the Ctrl+wheel raycast.
    /// </summary>
    private List<Sprite> mHitList = new List<Sprite>();
    private Sprite mSelectedSprite;
    /// <summary>
    /// These request flags are set by DrawGUI buttons and consumed by Update.
    /// </summary>
    private bool mDelete;
    private bool mNew;
    private bool mLayerUp;
    private bool mLayerDown;
    /// <summary>
    /// True between LeftControl down and up; gates wheel cycling in AdjustSelection.
    /// </summary>
    private bool mCtrlDown;
    private string mCurrentFilter = string.Empty;

    /// <summary>
    /// Created in EnterState; Update calls ForceUpdate on it, so EnterState must run before the
    /// first Update.
    /// </summary>
    private Timer mKeyboardTimer = null;

    /// <summary>
    /// Lets the property panel draw and take focus once before anything is selected.
    /// </summary>
    private bool mFirstFrame = true;
    #endregion

    /// <summary>
    /// Adds variation to the current layer, so layer 8 with +1 calls SetDrawLayer(9).
    /// </summary>
    public void ChangeSelectedLayer(int variation)
    {
        int targetlayer = mSelectedSprite.drawLayer + variation;
        mSelectedSprite.SetDrawLayer(targetlayer);
    }

    /// <summary>
    /// Writes drawLayer first and then passes it to SetDrawLayer, whereas ChangeSelectedLayer
    /// passes only the target value.
    /// </summary>
    public void SetSelectedLayer(int layer)
    {
        mSelectedSprite.drawLayer = layer;
        mSelectedSprite.SetDrawLayer(mSelectedSprite.drawLayer);
    }

    /// <summary>
    /// Reverses CreateNewSelection by moving the sprite back +1 in z and removing its
    /// DragComponent. It leaves mSelectedSprite pointing at the old sprite, so callers reassign it
    /// afterwards.
    /// </summary>
    public void ClearSelection()
    {
        if (mSelectedSprite != null)
        {
            mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(0, 0, 1.0f);
            if (mSelectedSprite.GetGameObject().GetComponent<DragComponent>() != null)
            {
                mSelectedSprite.GetGameObject().GetComponent<DragComponent>().DestroyComponent();
            }
            mSelectedDecorationSpriteName = null;
        }
    }

    /// <summary>
    /// Takes the sprite out of mDecorSelection and pulls it 1 unit toward -z; ClearSelection's +1
    /// later undoes this. It then finds the matching string instance in mSpriteList and attaches a
    /// drag component. A null selection only clears mSelectedSprite.
    /// </summary>
    public void CreateNewSelection()
    {
        if (mDecorSelection != null)
        {
            SpriteStringPair selection = mDecorSelection as SpriteStringPair;
            mSelectedSprite = selection.mSprite;
            mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(0,0,-1.0f);
            // If a name appears in several sheets, the last matching entry wins.
            foreach (object s in mSpriteList)
            {
                //check string matching sprite name
                string temp = s as string;
                if (temp == mSelectedSprite.Name)
                {
                    mSelectedDecorationSpriteName = s;
                    // Setting previous equal to current keeps isCurrentSelectionSpriteChanged from
                    // seeing a change, which would otherwise replace the freshly selected
                    // decoration.
                    mPreviousDecorationSpriteName = mSelectedDecorationSpriteName;
                }
            }
            //drag sprite
            DragComponent drag = mSelectedSprite.GetGameObject().AddComponent<DragComponent>();
            if (mSelectedSprite != null)
            {
                drag.Init(mSelectedSprite);
                BoxCollider col = mSelectedSprite.GetGameObject().GetComponent<BoxCollider>();
                // Sizes the collider to the sprite so raycasts cover its full rectangle; a 64x32
                // sprite gets a 64x32x1 box.
                col.size = new Vector3(mSelectedSprite.width, mSelectedSprite.height, 1.0f);
            }
        }
        else
        {
            mSelectedSprite = null;
        }
    }

    /// <summary>
    /// The order matters. Delete and New run first, because they change mDecorSelection. The change
    /// check then rebuilds the selection in the same frame, so a newly added decoration is selected
    /// right away.
    /// </summary>
    public void Update(LevelDesigner ld)
    {

        mKeyboardTimer.ForceUpdate();
        if (mDelete)
        {
            DeleteCurrentSelection(ld);
        }

        if(mNew)
        {
            AddNewDecor(ld);
        }

        if(mLayerUp)
        {
            ChangeSelectedLayer(1);
            mLayerUp = false;
        }

        if(mLayerDown)
        {
            ChangeSelectedLayer(-1);
            mLayerDown = false;
        }

        // Catches selection changes made by the GUI list, AddNewDecor, and the previous frame's
        // AdjustSelection.
        if (isSelectionChanged())
        {
            ClearSelection();
            CreateNewSelection();
        }

        if (mSelectedSprite != null)
        {
            CheckInputs(ld);
            // A different name chosen in the Sprite list replaces the decoration with one built
            // from that image.
            if (isCurrentSelectionSpriteChanged())
            {
                ChangeSelectionSprite(ld);
            }

            UpdateSelectedDecorUI();
        }

        // Recorded before AdjustSelection, so a wheel-driven change counts as a change on the next
        // Update.
        mPreviousFrameDecorSelection = mDecorSelection;

        // Holding A hides the selection box, and releasing A shows it again.
        if (Input.GetKeyDown(KeyCode.A) && mDecorSelection != null)
        {
            DragComponent dc = (mDecorSelection as SpriteStringPair).mSprite.GetGameObject().GetComponent<DragComponent>();
            if (dc != null)
            {
                dc.HideSelectionBox();
            }
        }

        if (Input.GetKeyUp(KeyCode.A) && mDecorSelection != null)
        {
            DragComponent dc = (mDecorSelection as SpriteStringPair).mSprite.GetGameObject().GetComponent<DragComponent>();
            if (dc != null)
            {
                dc.ShowSelectionBox();
            }
        }

        // Ctrl+Z restores the position the DecorHandler stored when an arrow key was first pressed
        // in CheckInputs.
        if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z) && mDecorSelection != null)
        {
            DecorHandler dc = (mDecorSelection as SpriteStringPair).mSprite.GetGameObject().GetComponent<DecorHandler>();
            if (dc != null)
            {
                dc.UndoMove();
            }
        }

        AdjustSelection();
    }

    /// <summary>
    /// With Ctrl held and the wheel moved, a ray is cast through the mouse and the decorations it
    /// hits are sorted by Z. The selection then steps through them with wrap-around. With hits
    /// [A,B,C] and B selected, wheel up gives C and then A, and wheel down from A gives C. If the
    /// current selection is not hit, the lowest-Z hit is chosen.
    /// </summary>
    private void AdjustSelection()
    {
        ActivateColliderBox();

        float scrollMouse = Input.GetAxis("Mouse ScrollWheel");
        if (scrollMouse != 0 && mCtrlDown)
        {
            RaycastHit[] hits;

            
			GameObject levelDesignerCamera = null;
            if (ConfigSwitcher.IsLevelEditor)
            {
                levelDesignerCamera = GameObject.Find("LevelDesignerCamera");
            }

			Camera camera = levelDesignerCamera.GetComponent<Camera>();

			Ray ray = camera.ScreenPointToRay(Input.mousePosition); //pick a ray from the camera, through the mouse position
			
			//check hits with raycast
			hits = Physics.RaycastAll(ray);


            int count = 0;
            mHitList.Clear();
            foreach (RaycastHit hitTemp in hits)
            {
                GameObject hitObject = hitTemp.collider.gameObject;
                DecorHandler handler = hitObject.GetComponent<DecorHandler>();
                if (handler != null)
                {                    
                    count++;
                    mHitList.Add(handler.Sprite);
                }                
            }

            mHitList.Sort(new SpriteZSorter());

            if (mDecorSelection != null && mHitList.Contains((mDecorSelection as SpriteStringPair).mSprite))
            {
                int currentIndex = mHitList.IndexOf((mDecorSelection as SpriteStringPair).mSprite);

                if(scrollMouse > 0)
                {
                    currentIndex++;
                    if (currentIndex >= mHitList.Count)
                    {
                        currentIndex = 0;
                    }
                }
                else if(scrollMouse < 0)
                {
                    currentIndex--;
                    if (currentIndex < 0)
                    {
                        currentIndex = mHitList.Count - 1;
                    }
                }

                mDecorSelection = FindSpriteStringPairInDecorList(mHitList[currentIndex], mHitList[currentIndex].Name);
            }
            else
            {
                if (mHitList.Count > 0)
                {
                    mDecorSelection = FindSpriteStringPairInDecorList(mHitList[0], mHitList[0].Name);
                }
                
            }
        }
    }

    /// <summary>
    /// Raycasts skip inactive objects, so pressing Ctrl activates every filtered decoration.
    /// Releasing Ctrl deactivates every decoration without a DragComponent, which leaves only the
    /// current selection active.
    /// </summary>
    private void ActivateColliderBox()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            foreach (object d in mFilteredDecorList)
            {
                SpriteStringPair decorSelection = d as SpriteStringPair;

                decorSelection.mSprite.GetGameObject().active = true;
            }
            mCtrlDown = true;
        }

        if (Input.GetKeyUp(KeyCode.LeftControl))
        {
            foreach (object d in mDecorList)
            {
                SpriteStringPair decorSelection = d as SpriteStringPair;
                if (decorSelection.mSprite.GetGameObject().GetComponent<DragComponent>() == null)
                {
                    decorSelection.mSprite.GetGameObject().active = false;
                }
            }
            mCtrlDown = false;
        }
    }

    /// <summary>
    /// Linear search matching both the sprite reference and the label. If nothing matches, it logs
    /// an error and returns null, and the caller's assignment then clears the selection.
    /// </summary>
    private object FindSpriteStringPairInDecorList(Sprite sprite, string name)
    {
        foreach (object d in mDecorList)
        {
            if ((d as SpriteStringPair).mSprite == sprite && (d as SpriteStringPair).mString == name)
            {
                return d;
            }
        }

        Debug.LogError("Sprite Not Found");
        return null;
    }


    /// <summary>
    /// The first press of any arrow stores an undo position. While an arrow is held and the timer
    /// is past 0.2, the sprite moves 1 unit per frame. Vertical and horizontal are handled
    /// separately, so diagonals work; down beats up and left beats right. Releasing a key adds one
    /// more unit, so a tap released before 0.2 moves exactly 1 unit.
    /// </summary>
    private void CheckInputs(LevelDesigner ld)
    {
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.UpArrow)  || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            DecorHandler dc = (mDecorSelection as SpriteStringPair).mSprite.GetGameObject().GetComponent<DecorHandler>();
            if (dc != null)
            {
                dc.StoreUndoPos();
            }
            
        }

        bool clicking = (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.UpArrow)  || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow));           
        if (clicking)
        {
            mKeyboardTimer.startTime();
            
            if(mKeyboardTimer.getTime() > 0.2)
            {
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(0, -1, 0);                   
                }
                else if (Input.GetKey(KeyCode.UpArrow))
                {
                    mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(0, 1, 0);                    
                }

                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(-1, 0, 0);                   
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(1, 0, 0);                    
                }
            }
        }
        else
        {
            // Resetting whenever no arrow is held makes each new hold wait out the 0.2 delay
            // again.
            mKeyboardTimer.resetTime();
        }

        if (Input.GetKeyUp(KeyCode.DownArrow))
        {
            mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(0, -1, 0);
           
        }
        else if (Input.GetKeyUp(KeyCode.UpArrow))
        {
            mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(0, 1, 0);
           
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(-1, 0, 0);
            
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            mSelectedSprite.GetGameObject().transform.position = mSelectedSprite.GetGameObject().transform.position + new Vector3(1, 0, 0);
           
        }

        if(Input.GetKeyUp(KeyCode.D))
        {
            CloneSelected(ld);
        }
    }

    /// <summary>
    /// Builds a copy at the selected position truncated to int (100.7 becomes 100), one draw layer
    /// higher, and registers it in both lists. UpdateFilter clears mDecorSelection, so the new pair
    /// is assigned after it. The selection then switches directly and the list scrolls to the end.
    /// </summary>
    private void CloneSelected(LevelDesigner ld)
    {
        Sprite newDecor = LevelElementFactory.CreateDecorsElement(mSelectedDecorationSpriteName as string, (int)mSelectedSprite.GetPosition().x, (int)mSelectedSprite.GetPosition().y, mSelectedSprite.drawLayer+1);
        /* affirm that a decor handler exists within the decoration*/
        DecorHandler handler = newDecor.GetGameObject().AddComponent<DecorHandler>();

        handler.SetSprite(newDecor);
        SpriteStringPair pair = new SpriteStringPair(newDecor, newDecor.Name);
        ld.mDecorList.Add(newDecor);
        mDecorList.Add(pair);
        UpdateFilter(mCurrentFilter);
        mDecorSelection = pair;


        ClearSelection();
        mSelectedSprite = pair.mSprite;
        mSelectedDecorationSpriteName = pair.mString;
        CreateNewSelection();
        mScrollbarPos = new Vector2(0, int.MaxValue);
    }

    /// <summary>
    /// Runs only if the newly picked name is non-null, because isCurrentSelectionSpriteChanged has
    /// already copied it into mPreviousDecorationSpriteName. The replacement is built before the
    /// old sprite goes. ClearSelection must run while mSelectedSprite is still the old sprite, and
    /// only then is the old sprite freed.
    /// </summary>
    private void ChangeSelectionSprite(LevelDesigner ld)
    {
        if (mPreviousDecorationSpriteName != null)        
        {
            
            Sprite newDecor = LevelElementFactory.CreateDecorsElement(mSelectedDecorationSpriteName as string, (int)mSelectedSprite.GetPosition().x, (int)mSelectedSprite.GetPosition().y, mSelectedSprite.drawLayer);
            /* affirm that a decor handler exists within the decoration*/
            DecorHandler handler = newDecor.GetGameObject().AddComponent<DecorHandler>();            
            handler.SetSprite(newDecor);

            //delete previous sprite
            GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>().RemoveSprite(mSelectedSprite); 
            ld.mDecorList.Remove(mSelectedSprite);
            mDecorList.Remove(mDecorSelection);
            ClearSelection();
            mSelectedSprite.FreeSprite();
            //add new one
            
            SpriteStringPair pair = new SpriteStringPair(newDecor, newDecor.Name);
            ld.mDecorList.Add(newDecor);
            mDecorList.Add(pair);
            UpdateFilter(mCurrentFilter);
            mDecorSelection = pair;
            mSelectedSprite = pair.mSprite;
            mSelectedDecorationSpriteName = pair.mString;
            CreateNewSelection();
        }
    }

    /// <summary>
    /// Takes the sprite out of the SpriteUpdater and both lists and frees it, then clears the
    /// selection and the request flag and refilters.
    /// </summary>
    private void DeleteCurrentSelection(LevelDesigner ld)
    {
        mSelectedSprite.GetGameObject().GetComponent<DragComponent>().DestroyComponent();
        
        GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>().RemoveSprite(mSelectedSprite);        
        
        ld.mDecorList.Remove(mSelectedSprite);
        mDecorList.Remove(mDecorSelection);
        (mDecorSelection as SpriteStringPair).mSprite.GetGameObject().GetComponent<DragComponent>().DestroyComponent();

        mSelectedSprite.FreeSprite();
        mSelectedSprite = null;
        mDecorSelection = null;
        mDelete = false;
        UpdateFilter(mCurrentFilter);
    }

    /// <summary>
    /// Adds a placeholder "missing_asset" decoration at (512, 384) on layer 8 and selects it. The
    /// same Update then sees the selection change and attaches the drag component. A y scroll
    /// position of int.MaxValue scrolls the list to its end.
    /// </summary>
    private void AddNewDecor(LevelDesigner ld)
    {
        Sprite newDecor = LevelElementFactory.CreateDecorsElement("missing_asset", 512, 384, 8);
        /* affirm that a decor handler exists within the decoration*/
        DecorHandler handler = newDecor.GetGameObject().AddComponent<DecorHandler>();
        handler.SetSprite(newDecor);
        ld.mDecorList.Add(newDecor);
        SpriteStringPair pair = new SpriteStringPair(newDecor, "missing_asset" );
        mDecorList.Add(pair);
        UpdateFilter(mCurrentFilter);
        mDecorSelection = pair;
        mScrollbarPos = new Vector2(0, int.MaxValue);
        mNew = false;
    }

    /// <summary>
    /// While something is selected, this refreshes the panel strings from the sprite on every
    /// Update.
    /// </summary>
    private void UpdateSelectedDecorUI()
    {
        mSelectedDecorationPosX = mSelectedSprite.GetPosition().x.ToString();
        mSelectedDecorationPosY = mSelectedSprite.GetPosition().y.ToString();
        mSelectedDecorationLayer = mSelectedSprite.drawLayer.ToString();
    }

    /// <summary>
    /// Reference comparison between the current pair and last frame's pair.
    /// </summary>
    private bool isSelectionChanged()
    {
        return !(mPreviousFrameDecorSelection == mDecorSelection);
    }

    /// <summary>
    /// Has a side effect: it records the current name as previous, so it reports each change once
    /// and should be called only once per frame.
    /// </summary>
    private bool isCurrentSelectionSpriteChanged()
    {
        bool ret = !(mSelectedDecorationSpriteName == mPreviousDecorationSpriteName);
        mPreviousDecorationSpriteName = mSelectedDecorationSpriteName;
        return ret;
    }


    /// <summary>
    /// The filter and decor list go on the right and the property panel on the left. prev captures
    /// the selection before the list is drawn, so a change can move focus to posX. The button
    /// results are stored as flags for Update.
    /// </summary>
    public void DrawGUI(LevelDesigner ld)
    {
        GUI.Label(new Rect(ld.DockingPoint.x+180, ld.DockingPoint.y + 110, 125, 30), "Decorations :");

        #region decorSelectionList
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 180, ld.DockingPoint.y + 140, 125, 550));

        //filter
        {
            string tmp = mCurrentFilter;
            mCurrentFilter = GuiUtils.BuildTextLabelPair("Filter", mCurrentFilter);
            if (mCurrentFilter != tmp)
            {
                // UpdateFilter also clears the selection, so typing in the filter deselects.
                UpdateFilter(mCurrentFilter);
            }
        }
        mScrollbarPos = GUILayout.BeginScrollView(mScrollbarPos, false, true, GUILayout.Width(120), GUILayout.Height(430));
        object prev = mDecorSelection;
        mDecorSelection = SelectList.CreateSelectList(mFilteredDecorList, mDecorSelection, SelectList.RegStyle, SelectList.SelectedStyle);
        GUILayout.EndScrollView();

        

        mNew = GUILayout.Button("New");

        // Render hitbox of selected
        if (mDecorSelection != null)
        {
            mDelete = GUILayout.Button("Delete");
            SpriteStringPair selection = mDecorSelection as SpriteStringPair;
            // Keeps the selected decoration active on every GUI pass, so it stays active even
            // after ActivateColliderBox deactivates others.
            selection.mSprite.GetGameObject().active = true;
        }

        GUILayout.EndArea();
        #endregion

        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 120, 140, 560));

        if (mDecorSelection != null || mFirstFrame )
        {
            GUI.SetNextControlName("posX");
            GUILayout.Label("PosX : ");
            mSelectedDecorationPosX = StringUtils.ClearNonNumericInString(mSelectedDecorationPosX);
            mSelectedDecorationPosX = GUILayout.TextField(mSelectedDecorationPosX);
            mSelectedDecorationPosX = StringUtils.ClearNonNumericInString(mSelectedDecorationPosX);

            GUILayout.Space(5);
        
            GUILayout.Label("PosY : ");
            mSelectedDecorationPosY = StringUtils.ClearNonNumericInString(mSelectedDecorationPosY);
            mSelectedDecorationPosY = GUILayout.TextField(mSelectedDecorationPosY);
            mSelectedDecorationPosY = StringUtils.ClearNonNumericInString(mSelectedDecorationPosY);

            GUILayout.Space(5);

            GUILayout.Label("Layer : ");
            string tmp = mSelectedDecorationLayer;
            mSelectedDecorationLayer = StringUtils.ClearNonIntegerInString(mSelectedDecorationLayer);
            mSelectedDecorationLayer = GUILayout.TextField(mSelectedDecorationLayer);
            mSelectedDecorationLayer = StringUtils.ClearNonIntegerInString(mSelectedDecorationLayer);
            int parsedLayer;
            // Applies the layer only when the text changed and parses under the invariant culture;
            // "12" sets layer 12, and text that fails to parse is ignored.
            if (tmp != mSelectedDecorationLayer && int.TryParse(mSelectedDecorationLayer, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedLayer))
            {
                SetSelectedLayer(parsedLayer);
            }

            GUILayout.Space(5);

            GUILayout.BeginHorizontal();
            mLayerDown = GUILayout.Button("-",GUILayout.Width(65));
            mLayerUp = GUILayout.Button("+",GUILayout.Width(65));
            GUILayout.EndHorizontal();
            GUILayout.Label("Sprite: ");
            mSpriteScrollBarPos = GUILayout.BeginScrollView(mSpriteScrollBarPos, false, true, GUILayout.Width(120), GUILayout.Height(320));

            // A pick here is compared in Update and leads to ChangeSelectionSprite.
            mSelectedDecorationSpriteName = SelectList.CreateSelectList(mSpriteList, mSelectedDecorationSpriteName, SelectList.RegStyle, SelectList.SelectedStyle);
            

            GUILayout.EndScrollView();

            if (mFirstFrame)
            {
                GUI.FocusControl("posX");
            }

            mFirstFrame = false;
        }
        GUILayout.EndArea();
        if (mDecorSelection != prev)
        {
            GUI.FocusControl("posX");
        }

        
    }
    /// <summary>
    /// Case-insensitive substring match, so "tree" keeps "Big_Tree", and an empty filter keeps
    /// every pair. It always sets mDecorSelection to null, so callers that want a selection assign
    /// it afterwards.
    /// </summary>
    private void UpdateFilter(string filter)
    {
        mFilteredDecorList.Clear();
        mDecorSelection = null;
        foreach (SpriteStringPair decorPair in mDecorList)
        {
            if (decorPair.mString.ToLower().Contains(filter.ToLower()))
            {
                mFilteredDecorList.Add(decorPair);
            }
        }
    }

    /// <summary>
    /// Sprite names appended by FillSpriteList; CreateNewSelection searches it by name.
    /// </summary>
    ArrayList mSpriteList = new ArrayList();

    /// <summary>
    /// Creates the timer that Update needs, wraps the designer's decorations, and appends the names
    /// from six sprite sheets.
    /// </summary>
    public void EnterState(LevelDesigner ld)
    {
        mKeyboardTimer = new Timer();
        FillDecorList(ld);
        // add generic bgs
        FillSpriteList("background_1");
        FillSpriteList("background_2");
        FillSpriteList("background_3");
        FillSpriteList("background_4");
        FillSpriteList("background_generic");
        FillSpriteList("background_DLC");
    }

    /// <summary>
    /// Nulling the selection first stops the next Update from rebuilding it; ClearSelection then
    /// drops the current sprite's drag component and z offset.
    /// </summary>
    public void LeaveState(LevelDesigner ld)
    {
        mDecorSelection = null;
        ClearSelection();
    }

    /// <summary>
    /// Wraps each designer sprite and adds a DecorHandler to it. The filtered list starts as a
    /// shallow ArrayList copy of all pairs.
    /// </summary>
    private void FillDecorList(LevelDesigner ld)
    {
        mDecorList.Clear();
        foreach (object d in ld.mDecorList)
        {
            Sprite decor = d as Sprite;
            SpriteStringPair pair = new SpriteStringPair(decor, decor.Name);
            /* affirm that a decor handler exists within the decoration*/
            DecorHandler handler = decor.GetGameObject().AddComponent<DecorHandler>();            
            handler.SetSprite(decor);
            mDecorList.Add(pair);
        }
        mFilteredDecorList = (ArrayList)mDecorList.Clone();
    }

    /// <summary>
    /// Looks up the sheet under "SpriteSheets/" and appends each sprite's name.
    /// </summary>
    private void FillSpriteList(string spritesetname)
    {
        SpriteManagerInfo info = SpriteSet.GetManagerInfo("SpriteSheets/" + spritesetname);
        foreach (SpriteInfo s in info.SpriteInfos)
        {
            mSpriteList.Add(s.name);
        }
    }
}
