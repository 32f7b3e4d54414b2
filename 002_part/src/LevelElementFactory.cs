/*
 * Turns parsed level-file elements into live scene objects and registry entries. Each element is a
 * dictionary of named nodes whose TYPE entry picks what to build. CreateLevelElement chooses the
 * in-game or level-editor path. Both paths switch on TYPE and call the same Create helpers, but
 * the editor path also hands each result to the scene's LevelDesigner, while the in-game path
 * drops it. The helpers write into shared state: ResourceManager, RouteEngine, ConsumablesManager,
 * ObjectiveManager, the background object's material, and this class's static decor list and
 * waypoint counter. ResetFactory must run before a level loads, and waypoints must be created
 * before any connection that names them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static RouteEngine;

public class LevelElementFactory
{
	/// <summary>
	/// Every member is static, so an instance carries no state of its own.
	/// </summary>
	public LevelElementFactory ()
	{
	}
	/// <summary>
	/// Counts waypoints created since the last ResetFactory. Zero tells CreateWaypoint to make a
	/// new container object, and the value also becomes the suffix of each waypoint's name.
	/// </summary>
	public static int waypoint_count = 0;

	/// <summary>
	/// Is null until ResetFactory assigns a list. The in-game branch of CreateDecorsElement adds to
	/// it without a null check, so ResetFactory has to run before any DECORS element is built
	/// outside the editor.
	/// </summary>
	public static List<DecorElement> DecorElements {
		get;
		set;
	}

    /// <summary>
    /// Puts the factory back to its empty state for a new level. Replacing the list, rather than
    /// clearing it, leaves any reference already taken to the old list holding the previous level's
    /// decor.
    /// </summary>
    public static void ResetFactory()
    {
        waypoint_count = 0;

        DecorElements = new List<DecorElement>();
    }
	
	/// <summary>
	/// Entry point for one parsed element. The editor flag is read on every call, so both modes can
	/// share the same level data.
	/// </summary>
	public static void CreateLevelElement (Dictionary<string, Node> elementData)
	{
		if (ConfigSwitcher.IsLevelEditor)
		{
			CreateLevelElementLevelEditor(elementData);
		}
		else
		{
			CreateLevelElementInGame(elementData);
		}
		// Runs after every element, whatever its TYPE, including unknown types that were only
		// logged.
		BigBrother.Instance().Reset();
	}
	
	/// <summary>
	/// Builds the element for play. Any value a helper returns is discarded here.
	/// </summary>
	public static void CreateLevelElementInGame (System.Collections.Generic.Dictionary<string, Node> elementData)
	{
        // The dictionary indexer throws KeyNotFoundException when an element has no TYPE entry.
        switch (((ValueNode)elementData["TYPE"]).value)
        {
            case "STARTINGRESOURCES":
                // These thirteen values are positional, so their order must match
                // SetInitialResources' parameters. The editor path repeats the same list in the
                // same order, so a new field has to be added to every one of these calls.
                ResourceManager.Instance().SetInitialResources(elementData.GetIntNodeSafe("GOLD").intValue,
                                                                elementData.GetIntNodeSafe("STONES").intValue,
                                                                elementData.GetIntNodeSafe("JOY").intValue,
                                                                elementData.GetIntNodeSafe("PRIESTS").intValue,
                                                                elementData.GetIntNodeSafe("BUILDERS").intValue,
                                                                elementData.GetIntNodeSafe("LEVELTIMEINSECOND").intValue,
                                                                elementData.GetIntNodeSafe("LEVELTIMEINSECONDBEST").intValue,
                                                                elementData.GetIntNodeSafe("LEVELTIMEINSECONDMIDDLE").intValue,
                                                                elementData.GetIntNodeSafe("TIMERSOUNDTHRESHOLD").intValue,
                                                                elementData.GetIntNodeSafe("FOODEGG").intValue,
                                                                elementData.GetIntNodeSafe("ROCKEGG").intValue,
                                                                elementData.GetIntNodeSafe("UNKNOWNFASTEGG").intValue,
                                                                elementData.GetIntNodeSafe("UNKNOWNSLOWEGG").intValue
                                                              );
                break;

            case "BACKGROUND":
                CreateBackground(elementData);
                break;

            case "BUILDING":
                // Ne jamais lancé sur charger une partie, car elle sera régénéré depuis un fichier de sauvegarde de partie
                if (!ConfigSwitcher.IsSerializationDisabled)
                {
                    // This check is reached only with serialization enabled. When serialization is
                    // disabled, the else branch creates the building without consulting the
                    // continue-game flag.
                    if (!LoadLevelHelper.ParamObject.mContinueGame)
                        Building.CreateBuilding(elementData);
                }
                else
                    Building.CreateBuilding(elementData);
                break;

            case "DECORS":
                CreateDecorsElement(elementData);
                break;

            case "DECORS_ANIM":
                CreateDecorsAnimElement(elementData);
                break;

            case "WAYPOINT":
                // Waypoints register in RouteEngine here. CreateConnection later looks them up by
                // identifier, so waypoint elements must come before the connections that reference
                // them.
                CreateWaypoint(elementData);
                break;

            case "CONNECTION":
                // The returned connection is ignored in game, so a duplicate that came back as
                // null is simply skipped.
                CreateConnection(elementData);
                break;

            case "OBJECTIVE":
                CreateObjective(elementData);
                break;

            case "CONSUMABLE":
                CreateConsumableElement(elementData);
                break;

            case "HIDDEN_BONUS":
                CreateHiddenBonusElement(elementData);
                break;

            // An unknown TYPE is logged and skipped, and loading continues with the next element.
            default:
                Debug.LogWarning("Unknown Element : " + ((StringNode)elementData["TYPE"]).stringValue);
                break;
        }
	}
	
	/// <summary>
	/// Editor variant: builds the same objects as in game, then registers each result with the
	/// LevelDesigner so the designer holds a live handle to it.
	/// </summary>
	public static void CreateLevelElementLevelEditor (System.Collections.Generic.Dictionary<string, Node> elementData)
	{
		// Looked up by name on every element. GameObject.Find returns null when no such object
		// exists, and the GetComponent call would then throw, so the editor scene must contain a
		// LevelDesigner object.
		LevelDesigner levelDesigner = GameObject.Find("LevelDesigner").GetComponent<LevelDesigner>();
        switch (((ValueNode)elementData["TYPE"]).value)
        {
            case "STARTINGRESOURCES":
                if (elementData.GetIntNodeSafe("LEVELTIMEINSECOND_BEST").intValue == 0)
                {
                    ResourceManager.Instance().SetInitialResources(elementData.GetIntNodeSafe("GOLD").intValue,
                                                                    elementData.GetIntNodeSafe("STONES").intValue,
                                                                    elementData.GetIntNodeSafe("JOY").intValue,
                                                                    elementData.GetIntNodeSafe("PRIESTS").intValue,
                                                                    elementData.GetIntNodeSafe("BUILDERS").intValue,
                                                                    elementData.GetIntNodeSafe("LEVELTIMEINSECOND").intValue,
                                                                    elementData.GetIntNodeSafe("LEVELTIMEINSECONDBEST").intValue,
                                                                    elementData.GetIntNodeSafe("LEVELTIMEINSECONDMIDDLE").intValue,
                                                                    elementData.GetIntNodeSafe("TIMERSOUNDTHRESHOLD").intValue,
                                                                    elementData.GetIntNodeSafe("FOODEGG").intValue,
                                                                    elementData.GetIntNodeSafe("ROCKEGG").intValue,
                                                                    elementData.GetIntNodeSafe("UNKNOWNFASTEGG").intValue,
                                                                    elementData.GetIntNodeSafe("UNKNOWNSLOWEGG").intValue
                                                                  );
                    // Copies the same thirteen values into the LevelDesigner, in addition to
                    // applying them to ResourceManager.
                    levelDesigner.StoreStartingResoucesInfo(
                                                                 elementData.GetIntNodeSafe("GOLD").intValue,
                                                                 elementData.GetIntNodeSafe("STONES").intValue,
                                                                 elementData.GetIntNodeSafe("JOY").intValue,
                                                                 elementData.GetIntNodeSafe("PRIESTS").intValue,
                                                                 elementData.GetIntNodeSafe("BUILDERS").intValue,
                                                                 elementData.GetIntNodeSafe("LEVELTIMEINSECOND").intValue,
                                                                 elementData.GetIntNodeSafe("LEVELTIMEINSECONDBEST").intValue,
                                                                 elementData.GetIntNodeSafe("LEVELTIMEINSECONDMIDDLE").intValue,
                                                                 elementData.GetIntNodeSafe("TIMERSOUNDTHRESHOLD").intValue,
                                                                 elementData.GetIntNodeSafe("FOODEGG").intValue,
                                                                 elementData.GetIntNodeSafe("ROCKEGG").intValue,
                                                                 elementData.GetIntNodeSafe("UNKNOWNFASTEGG").intValue,
                                                                 elementData.GetIntNodeSafe("UNKNOWNSLOWEGG").intValue
                                                             );
                }
                else
                {
                    ResourceManager.Instance().SetInitialResources(elementData.GetIntNodeSafe("GOLD").intValue,
                                                       elementData.GetIntNodeSafe("STONES").intValue,
                                                       elementData.GetIntNodeSafe("JOY").intValue,
                                                       elementData.GetIntNodeSafe("PRIESTS").intValue,
                                                       elementData.GetIntNodeSafe("BUILDERS").intValue,
                                                       elementData.GetIntNodeSafe("LEVELTIMEINSECOND").intValue,
                                                       elementData.GetIntNodeSafe("LEVELTIMEINSECONDBEST").intValue,
                                                       elementData.GetIntNodeSafe("LEVELTIMEINSECONDMIDDLE").intValue,
                                                       elementData.GetIntNodeSafe("TIMERSOUNDTHRESHOLD").intValue,
                                                       elementData.GetIntNodeSafe("FOODEGG").intValue,
                                                       elementData.GetIntNodeSafe("ROCKEGG").intValue,
                                                       elementData.GetIntNodeSafe("UNKNOWNFASTEGG").intValue,
                                                       elementData.GetIntNodeSafe("UNKNOWNSLOWEGG").intValue
                                                     );
                    levelDesigner.StoreStartingResoucesInfo(
                                                                 elementData.GetIntNodeSafe("GOLD").intValue,
                                                                 elementData.GetIntNodeSafe("STONES").intValue,
                                                                 elementData.GetIntNodeSafe("JOY").intValue,
                                                                 elementData.GetIntNodeSafe("PRIESTS").intValue,
                                                                 elementData.GetIntNodeSafe("BUILDERS").intValue,
                                                                 elementData.GetIntNodeSafe("LEVELTIMEINSECOND").intValue,
                                                                 elementData.GetIntNodeSafe("LEVELTIMEINSECONDBEST").intValue,
                                                                 elementData.GetIntNodeSafe("LEVELTIMEINSECONDMIDDLE").intValue,
                                                                 elementData.GetIntNodeSafe("TIMERSOUNDTHRESHOLD").intValue,
                                                                 elementData.GetIntNodeSafe("FOODEGG").intValue,
                                                                 elementData.GetIntNodeSafe("ROCKEGG").intValue,
                                                                 elementData.GetIntNodeSafe("UNKNOWNFASTEGG").intValue,
                                                                 elementData.GetIntNodeSafe("UNKNOWNSLOWEGG").intValue
                                                             );
                }
                break;

            case "BACKGROUND":
                levelDesigner.StoreBackgroundInfo(CreateBackground(elementData));
                break;

            case "BUILDING":
                // Unlike the in-game path, the editor always creates the building and never checks
                // the continue-game flag.
                levelDesigner.StoreBuildingInfo(Building.CreateBuilding(elementData));
                break;

            case "DECORS":
                // IsLevelEditor is true on this path, so CreateDecorsElement returns an
                // instantiated Sprite here, never the null it returns in game.
                levelDesigner.StoreDecoInfo(CreateDecorsElement(elementData));
                break;

            case "DECORS_ANIM":
                levelDesigner.StoreDecoAnimInfo(CreateDecorsAnimElement(elementData));
                break;

            case "WAYPOINT":
                levelDesigner.StoreWayPoints(CreateWaypoint(elementData));
                break;

            case "CONNECTION":
                // CreateConnection returns null for a pair that is already linked, so only new
                // connections reach the designer.
                Connection newCon = CreateConnection(elementData);
                if (newCon != null)
                    levelDesigner.StoreConnections(newCon);
                break;

            case "OBJECTIVE":
                levelDesigner.StoreObjective(CreateObjective(elementData));
                break;

            case "CONSUMABLE":
                // CreateConsumableElement returns null when every bonus key is zero, and that null
                // is passed on unchanged.
                levelDesigner.StoreConsumable(CreateConsumableElement(elementData));
                break;

            case "HIDDEN_BONUS":
                levelDesigner.StoreHiddenBonus(CreateHiddenBonusElement(elementData));
                break;
		    	
            default:
                Debug.LogWarning("Unknown Element : " + elementData["TYPE"]);
                break;
        }
	}

    /// <summary>
    /// Registers one hidden bonus at a position, with a value, and returns a matching item for the
    /// editor.
    /// </summary>
    private static ConsumablesManager.HiddenItem CreateHiddenBonusElement(Dictionary<string, Node> elementData)
    {
        string hiddenBonusElement_ID = elementData.GetStringNodeSafe("BONUS_TYPE").value;
        int hiddenBonusElement_Value = elementData.GetIntNodeSafe("VALUE").intValue;
        // Integer POSX and POSY become float components of the Vector2, so the stored position is
        // always a whole number.
        Vector2 hiddenBonusElement_position = new Vector2(elementData.GetIntNodeSafe("POSX").intValue, elementData.GetIntNodeSafe("POSY").intValue);
        ConsumablesManager.GetHiddenBonusValueList().Add(new ConsumablesManager.HiddenItem(hiddenBonusElement_ID, hiddenBonusElement_position, (float)hiddenBonusElement_Value));

        // A second HiddenItem is built from the same three values, instead of returning the one
        // added to the list.
        return new ConsumablesManager.HiddenItem(hiddenBonusElement_ID, hiddenBonusElement_position, (float)hiddenBonusElement_Value);
    }

    /// <summary>
    /// Reads the bonus keys in a fixed priority order, and the first non-zero key wins, so each
    /// element adds at most one BonusChoice. For example, GOLD 0 and STONE 50 adds ("STONE", 50f),
    /// and any later keys such as TIME are never read.
    /// </summary>
    private static ConsumablesManager.BonusChoice CreateConsumableElement(Dictionary<string, Node> element )
    {
        if (element.GetIntNodeSafe("GOLD").intValue != 0)
        {
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("GOLD", (float)element.GetIntNodeSafe("GOLD").intValue));
        }
        
        else if (element.GetIntNodeSafe("STONE").intValue != 0)
        {
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("STONE", (float)element.GetIntNodeSafe("STONE").intValue));
        }
        
        else if (element.GetIntNodeSafe("TIME").intValue != 0)
        {
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("TIME", (float)element.GetIntNodeSafe("TIME").intValue));
        }
        
        else if (element.GetIntNodeSafe("RENT").intValue != 0)
        {
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("RENT", (float)element.GetIntNodeSafe("RENT").intValue));
        }
        
        else if (element.GetIntNodeSafe("GROWTH").intValue != 0)
        {
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("GROWTH", (float)element.GetIntNodeSafe("GROWTH").intValue));
        }
        
        else if (element.GetIntNodeSafe("SPEED").intValue != 0)
        {
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("SPEED", (float)element.GetIntNodeSafe("SPEED").intValue));
        }

        else if (element.GetIntNodeSafe("RANDOM").intValue != 0)
        {
            // RANDOM only acts as a switch: any non-zero value stores the fixed amount 1.
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("RANDOM", 1));
        }

        else if (element.GetIntNodeSafe("HIDDEN").intValue != 0)
        {
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("HIDDEN", (float)element.GetIntNodeSafe("HIDDEN").intValue));
        }

        else if (element.GetIntNodeSafe("MAGNIFYING").floatValue != 0)
        {
            ConsumablesManager.GetBonusChoicesList().Add(new ConsumablesManager.BonusChoice("MAGNIFYING", element.GetIntNodeSafe("MAGNIFYING").floatValue));
        }

        else
        {
            // No key is non-zero, so nothing is added to the list.
            return null;
        }
        
        // Every branch that reaches here added exactly one choice, so the last list entry is the
        // one just created.
        return ConsumablesManager.GetBonusChoicesList()[ConsumablesManager.GetBonusChoicesList().Count - 1];
    }

    /// <summary>
    /// Computes a tiling factor as 1024 divided by each texture dimension, using integer division
    /// before the result becomes a float. A 256x512 texture gives (4, 2), and a 300-wide texture
    /// gives 3 rather than 3.41.
    /// </summary>
    private static Vector2 GetTextureScale(Texture tex)
    {
        Vector2 result = new Vector2();
        result.x = 1024 / tex.width;
        result.y = 1024 / tex.height;
        return result;
    }
	
	/// <summary>
	/// Reuses the scene's BackgroundLevel object and configures its material. Ground goes in
	/// _MainTex, the road mask in _BlendTex and the road tile in _TileTex, with optional water
	/// layers added on top.
	/// </summary>
	public static GameObject CreateBackground (Dictionary<string, Node> element)
	{
		var background = GameObject.Find("BackgroundLevel");
        string roadPath = "Backgrounds/Road/" + ((StringNode)element["ROAD"]).stringValue;
        // Mask files are looked up by level number, not by the element's data, so level 7 loads
        // "RoadMasks/7".
        string roadMaskPath = "RoadMasks/" + LoadLevelHelper.ParamObject.mLevelToLoad;
        string groundPath = "Backgrounds/Ground/" + ((StringNode)element["GROUND"]).stringValue;

        Texture roadTexture = AssetLoader.Load<Texture>(roadPath);
        Texture roadMaskTexture = AssetLoader.Load<Texture>(roadMaskPath);
        Texture groundTexture = AssetLoader.Load<Texture>(groundPath);

        // These checks only log. Execution carries on to the texture and scale calls below either
        // way.
        if (background == null)
            Debug.LogWarning(" background IsNull");
        if (roadTexture == null)
            Debug.LogWarning(" Road IsNull : " + roadPath);
        if (roadMaskTexture == null)
            Debug.LogWarning(" Mask IsNull");
        if (groundTexture == null)
            Debug.LogWarning(" Ground IsNull : " + groundPath);

        Vector2 groundScale = GetTextureScale(groundTexture);
        // A scale of 1 stretches each mask once across the whole surface, while the ground and
        // road textures repeat by their computed factors.
        Vector2 maskScale = new Vector2(1, 1);
        Vector2 roadScale = GetTextureScale(roadTexture);

        background.renderer.material.SetTexture("_MainTex", groundTexture);
        background.renderer.material.SetTexture("_BlendTex", roadMaskTexture);
        background.renderer.material.SetTexture("_TileTex", roadTexture);

        background.renderer.material.SetTextureScale("_MainTex", groundScale);
        background.renderer.material.SetTextureScale("_BlendTex", maskScale);
        background.renderer.material.SetTextureScale("_TileTex", roadScale);


        // WATER is the one optional key. ROAD and GROUND are read by direct index and must be
        // present as StringNodes.
        if (element.ContainsKey("WATER"))
        {
            string waterPath = "Backgrounds/Water/" + ((StringNode)element["WATER"]).stringValue;
            string waterMaskPath = "WaterMasks/" + LoadLevelHelper.ParamObject.mLevelToLoad;

            Texture waterTexture = AssetLoader.Load<Texture>(waterPath);
            Texture waterMaskTexture = AssetLoader.Load<Texture>(waterMaskPath);

            if (waterMaskTexture == null)
                Debug.LogWarning(" WaterMask IsNull");

            background.renderer.material.SetTexture("_WaterBlendTex", waterMaskTexture);
            background.renderer.material.SetTextureScale("_WaterBlendTex", new Vector2(1, 1));

            if (waterTexture != null)
            {
                background.renderer.material.SetTexture("_WaterTex", waterTexture);
                background.renderer.material.SetTextureScale("_WaterTex", GetTextureScale(waterTexture));
            }
            else
                Debug.LogWarning(" Water IsNull");

            // Runs after the asset mask has been set, so a texture loaded from the SVN folder
            // replaces the one just assigned.
            if (ConfigSwitcher.IsLoadFromSVN)
                LoadMaskFromSVN("Water", LoadLevelHelper.ParamObject.mLevelToLoad);
        }

        // The road mask is likewise overridden after the asset version is in place. This happens
        // after the water override when both apply.
        if (ConfigSwitcher.IsLoadFromSVN)
            LoadMaskFromSVN("Road", LoadLevelHelper.ParamObject.mLevelToLoad);

		// POSX, POSY and POSZ are cast straight to FloatNode, so an element that stores them as
		// integers throws InvalidCastException here.
		background.transform.position = new Vector3(((FloatNode)element["POSX"]).floatValue, ((FloatNode)element["POSY"]).floatValue, ((FloatNode)element["POSZ"]).floatValue);
		
		return background;
	}
	
	/// <summary>
	/// Loads a mask PNG from a folder next to the game's data directory and puts it on the matching
	/// blend slot of the background material.
	/// </summary>
	public static void LoadMaskFromSVN(string maskName, int level)
	{
		string url = string.Empty;
		// For maskName "Water" and level 12 this tries "SVN/WaterMasks/12.png". If that file is
		// missing it falls back to "SVN/WaterMasks/no-Water.png".
		if (System.IO.File.Exists("SVN/" + maskName + "Masks/" +level+ ".png"))
			url = "SVN/" + maskName + "Masks/" + level + ".png";
		else
			url = "SVN/" + maskName + "Masks/no-" + maskName + ".png";
		
		// Application.dataPath's parent directory is the base, so the SVN folder sits beside the
		// data folder, not inside it.
		WWW webLoader = new WWW("file://"+System.IO.Path.GetDirectoryName(Application.dataPath)+"/"+url); 
	    // Spins until the request completes, so the texture is ready when this method returns, at
	    // the cost of blocking the calling frame.
	    while (!webLoader.isDone) {}
		// When no texture loaded, the mask assigned earlier in CreateBackground stays in place.
		if (webLoader.texture != null)
		{
			var background = GameObject.Find("BackgroundLevel");
			Vector2 scaleVector = new Vector2(1,1);
			string blendLayer = string.Empty;
	
			// Maps the mask kind to its shader property: Road goes to _BlendTex and Water goes to
			// _WaterBlendTex.
			if (maskName == "Road")
				blendLayer = "_BlendTex";
			else if (maskName == "Water")
				blendLayer = "_WaterBlendTex";
			
			background.renderer.material.SetTexture(blendLayer, webLoader.texture);
			background.renderer.material.SetTextureScale(blendLayer, scaleVector);
		}
	}

	/// <summary>
	/// This overload instantiates a fresh copy of a prefab under Backgrounds/ instead of
	/// configuring the existing BackgroundLevel object.
	/// </summary>
	public static GameObject CreateBackground (string prefab, Vector3 pos)
	{
		GameObject background = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Backgrounds/"+prefab)) as GameObject;

		background.transform.position = pos;
		
		return background;
	}
	
	/// <summary>
	/// Builds the same element dictionary a level file would supply, then hands it to
	/// Building.CreateBuilding.
	/// </summary>
	public static Building CreateBuilding (string type, int posX, int posY, Dictionary<string, Node> instance_fields)
	{
		Dictionary<string, Node> baseDic = new Dictionary<string,Node>();
		
		baseDic["BUILDINGTYPE"] = new StringNode("BUILDINGTYPE", type);
		baseDic["POSX"] = new IntNode("POSX", posX);
		baseDic["POSY"] = new IntNode("POSY", posY);
		
		// The caller's fields are copied last, so a BUILDINGTYPE, POSX or POSY key in
		// instance_fields overrides the value set just above.
		foreach (KeyValuePair<string, Node> pair in instance_fields)
			baseDic[pair.Key] = pair.Value;

		return Building.CreateBuilding(baseDic);
	}
	
	/// <summary>
	/// The result depends on the mode. The editor gets a live Sprite it can select and move, while
	/// the game stores only plain data in DecorElements and returns null.
	/// </summary>
	public static Sprite CreateDecorsElement (Dictionary<string, Node> element)
	{
        if(ConfigSwitcher.IsLevelEditor)
        {
		    Sprite sprite = SpriteSet.InstanciateSprite(((StringNode)element["SPRITE"]).stringValue);
		    // Makes the draw layer act as z-order, so the LAYER value set below decides stacking
		    // among sprites.
		    sprite.SetDrawLayerAsZOrder(true);
		    Vector2 position = new Vector2(element.GetIntNodeSafe("POSX").intValue, element.GetIntNodeSafe("POSY").intValue);
		
		    sprite.SetDrawLayer(element.GetIntNodeSafe("LAYER").intValue);
		    sprite.SetPosition(position);
		
		    return sprite;
        }
        else
        {
            // In game no sprite is instantiated here, and the element is kept as sprite info,
            // position and layer only.
            DecorElement newDecor = new DecorElement();
            
            newDecor.spriteInfo = SpriteSet.GetSpriteInfo(element.GetStringNodeSafe("SPRITE").stringValue);
            newDecor.x = element.GetIntNodeSafe("POSX").intValue;
            newDecor.y = element.GetIntNodeSafe("POSY").intValue;
            newDecor.layer = element.GetIntNodeSafe("LAYER").intValue;

            // Throws if ResetFactory has not assigned the list yet.
            DecorElements.Add(newDecor);

            return null;
        }
	}
	
	/// <summary>
	/// Plain value record for one in-game decor element: its sprite info, integer grid position and
	/// draw layer.
	/// </summary>
	public struct DecorElement
	{
		public SpriteInfo spriteInfo;
		public int x;
		public int y;
		public int layer;
	}
	
	/// <summary>
	/// Creates a new GameObject named DecorAnim carrying a DecorAnim component, fills a
	/// DecorAnimInfo from the element, and hands that info to the component.
	/// </summary>
	public static DecorAnim CreateDecorsAnimElement (Dictionary<string, Node> element)
	{
		GameObject decorObject = new GameObject("DecorAnim");
		DecorAnim decorAnim = decorObject.AddComponent<DecorAnim>();
		
		DecorAnimInfo animInfo = new DecorAnimInfo();
		
		animInfo.spriteName = element.GetStringNodeSafe("SPRITE").stringValue;
		animInfo.animName = element.GetStringNodeSafe("ANIM").stringValue;
		animInfo.actionSoundName = element.GetStringNodeSafe("ACTIONSOUND").stringValue;
		animInfo.loopSoundName = element.GetStringNodeSafe("LOOPSOUND").stringValue;
		// RANDOMSOUND is read by direct index and cast, unlike the neighbouring fields, so the
		// element must contain it as a StringNode.
		animInfo.randomSoundName = ((StringNode)element["RANDOMSOUND"]).stringValue;
        animInfo.randomSoundMinFrequency = element.GetIntNodeSafe("RANDOMSOUNDMINFREQUENCY").intValue;
        animInfo.randomSoundMaxFrequency = element.GetIntNodeSafe("RANDOMSOUNDMAXFREQUENCY").intValue;
        animInfo.position = new Vector2(element.GetIntNodeSafe("POSX").intValue, element.GetIntNodeSafe("POSY").intValue);
        animInfo.destination = new Vector2(element.GetIntNodeSafe("DESTX").intValue, element.GetIntNodeSafe("DESTY").intValue);
        animInfo.loop = element.GetBoolNodeSafe("LOOP").boolValue;
        animInfo.minFrequency = element.GetIntNodeSafe("MINFREQUENCY").intValue;
        animInfo.maxFrequency = element.GetIntNodeSafe("MAXFREQUENCY").intValue;
        animInfo.layer = element.GetIntNodeSafe("LAYER").intValue;
        // The SPEED key is stored as speedVariation.
        animInfo.speedVariation = element.GetFloatNodeSafe("SPEED").floatValue;
				
		decorAnim.SetAnimInfo(animInfo);
		
		return decorAnim;
	}
	
	/// <summary>
	/// Code-driven counterpart of the dictionary version. The random-sound name and frequencies are
	/// never set here, so they keep whatever DecorAnimInfo initializes them to.
	/// </summary>
	public static DecorAnim CreateDecorsAnimElement (string spritename, string animname, string actionSound, string loopSound, int posx, int posy, int layer, int destx, int desty, bool loop, int minfreq, int maxfreq, float speed)
	{
		GameObject decorObject = new GameObject("DecorAnim");
		DecorAnim decorAnim = decorObject.AddComponent<DecorAnim>();
		
		DecorAnimInfo animInfo = new DecorAnimInfo();
		
		animInfo.spriteName = spritename;
		animInfo.animName = animname;
		animInfo.actionSoundName = actionSound;
		animInfo.loopSoundName = loopSound;
		animInfo.position = new Vector2(posx, posy);
		animInfo.destination = new Vector2(destx, desty);
		animInfo.loop = loop;
		animInfo.minFrequency = minfreq;
		animInfo.maxFrequency = maxfreq;
        animInfo.layer = layer;
		animInfo.speedVariation = speed;
		
		decorAnim.SetAnimInfo(animInfo);
		
		return decorAnim;
	}
	
	/// <summary>
	/// Always instantiates a Sprite, whatever the editor flag, unlike the dictionary overload.
	/// </summary>
	public static Sprite CreateDecorsElement (string spritename, int posx, int posy, int layer)
	{
		Sprite sprite = SpriteSet.InstanciateSprite(spritename);
		sprite.SetDrawLayerAsZOrder(true);
		Vector2 position = new Vector2(posx, posy);

		sprite.SetPosition(position);
		sprite.SetDrawLayer(layer);
		
		return sprite;
	}

	/// <summary>
	/// Creates a marker object for one route node under a shared container, and registers a
	/// Location at the screen position of its grid cell.
	/// </summary>
	public static Location CreateWaypoint (Dictionary<string,Node> element)
	{
		
		GameObject subContainer = null;
		// The first waypoint after a reset creates the container, and later ones find it by name.
		// ResetFactory is therefore needed between levels, or a stale count would skip creating a
		// container in the new scene.
		if (waypoint_count == 0)
			subContainer = new GameObject("Waypoint Container");
		else
			subContainer = GameObject.Find("Waypoint Container");
		
		GameObject waypointObject = new GameObject("Waypoint_" + waypoint_count);
		waypointObject.transform.parent = subContainer.transform;
		// Converts grid coordinates into the screen-space centre of that cell. The marker object
		// and the Location both use this position.
		Vector2 position_location = Grid.Instance().GetScreenCenterPosition(element.GetIntNodeSafe("POSX").intValue, element.GetIntNodeSafe("POSY").intValue);
		waypointObject.transform.position = position_location;
		
		// ID may be stored as text or as an integer. Integers become their decimal string, so ID 5
		// and ID "5" both register as "5", which is the form CreateConnection looks up.
		Location newLocation = new Location((element["ID"] is StringNode) ? ((StringNode)element["ID"]).stringValue : ((IntNode)element["ID"]).intValue.ToString(), position_location);

        // Location derives its own grid cell from the screen position, and a disagreement with
        // POSX and POSY is only logged.
        if ((newLocation.GridPosX != element.GetIntNodeSafe("POSX").intValue) || (newLocation.GridPosY != element.GetIntNodeSafe("POSY").intValue))
            Debug.LogWarning("GridPos mismatch");

		// The counter is bumped only after registration, so the next marker is named with the
		// following index. The third waypoint is named "Waypoint_2".
		RouteEngine.Add(newLocation);
		waypoint_count++;
		return newLocation;
	}
	
    /// <summary>
    /// Links two registered waypoints. The cost is their whole-number screen distance, and the
    /// method returns null instead of adding a second link between the same pair.
    /// </summary>
    public static RouteEngine.Connection CreateConnection(Dictionary<string, Node> element)
	{
		// Endpoint IDs are normalized to strings the same way CreateWaypoint does.
		Location location_1 = RouteEngine.FindLocation((element["LOCATION_1"] is StringNode) ? ((StringNode)element["LOCATION_1"]).stringValue : ((IntNode)element["LOCATION_1"]).intValue.ToString());
		Location location_2 = RouteEngine.FindLocation((element["LOCATION_2"] is StringNode) ? ((StringNode)element["LOCATION_2"]).stringValue : ((IntNode)element["LOCATION_2"]).intValue.ToString());

        // Checks both orientations, so A–B and B–A count as the same link.
        foreach (Connection con in RouteEngine.Connections)
        {
            if (((con.A == location_1) && (con.B == location_2)) || ((con.B == location_1) && (con.A == location_2)))
            {
                Debug.LogWarning("Duplicate connection between "+location_1.Identifier+":"+location_1.GridCoord+" and "+location_2.Identifier+":"+location_2.GridCoord);
                return null;
            }
        }

		// The cost is the truncated length of the vector between the two positions. Points at
		// (0,0) and (3,4) are 5 apart, so the cost is 5, and a distance of 5.9 also becomes 5.
		RouteEngine.Connection conn = new Connection(location_1, location_2, UnityEngine.Mathf.Abs((int)(location_1.Position - location_2.Position).magnitude));
		RouteEngine.Add(conn);
		return conn;
	}
	
	/// <summary>
	/// Fills one Objective from the element, registers it with ObjectiveManager and returns that
	/// same instance.
	/// </summary>
	public static Objective CreateObjective (Dictionary<string,Node> element)
	{
		Objective currentObjective = new Objective();
		
        currentObjective.Description = element.GetStringNodeSafe("DESCRIPTION").stringValue;

        currentObjective.RequiredGold = element.GetIntNodeSafe("REQUIRED_GOLD").intValue;
        currentObjective.RequiredStone = element.GetIntNodeSafe("REQUIRED_STONE").intValue;
        currentObjective.RequiredJoy = element.GetIntNodeSafe("REQUIRED_JOY").intValue;
        currentObjective.RequiredBuilder = element.GetIntNodeSafe("REQUIRED_BUILDER").intValue;
        currentObjective.RequiredPriest = element.GetIntNodeSafe("REQUIRED_PRIEST").intValue;
		
		// house
        currentObjective.RequiredHouseLevel1_0 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_1_0").intValue;
        currentObjective.RequiredHouseLevel1_1 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_1_1").intValue;
        currentObjective.RequiredHouseLevel1_2 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_1_2").intValue;
        currentObjective.RequiredHouseLevel1_3 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_1_3").intValue;

        currentObjective.RequiredHouseLevel2_0 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_2_0").intValue;
        currentObjective.RequiredHouseLevel2_1 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_2_1").intValue;
        currentObjective.RequiredHouseLevel2_2 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_2_2").intValue;
        currentObjective.RequiredHouseLevel2_3 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_2_3").intValue;

        currentObjective.RequiredHouseLevel3_0 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_3_0").intValue;
        currentObjective.RequiredHouseLevel3_1 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_3_1").intValue;
        currentObjective.RequiredHouseLevel3_2 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_3_2").intValue;
        currentObjective.RequiredHouseLevel3_3 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_3_3").intValue;

        currentObjective.RequiredHouseLevel4_0 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_4_0").intValue;
        currentObjective.RequiredHouseLevel4_1 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_4_1").intValue;
        currentObjective.RequiredHouseLevel4_2 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_4_2").intValue;
        currentObjective.RequiredHouseLevel4_3 = element.GetIntNodeSafe("REQUIRED_HOUSE_LEVEL_4_3").intValue;
		
		// Special Building
        currentObjective.RequiredSpecialBuilding = element.GetIntNodeSafe("REQUIRED_PYRAMID").intValue;
        currentObjective.RequiredQuarry = element.GetIntNodeSafe("REQUIRED_QUARRY").intValue;
        currentObjective.RequiredMarket = element.GetIntNodeSafe("REQUIRED_MARKET").intValue;
        currentObjective.RequiredBank = element.GetIntNodeSafe("REQUIRED_BANK").intValue;
        // Not read from the element: every objective built here requires zero ports.
        currentObjective.RequiredPort = 0;
        currentObjective.RequiredEmbellish01 = element.GetIntNodeSafe("REQUIRED_EMBELLISH_01").intValue;
        currentObjective.RequiredEmbellish02 = element.GetIntNodeSafe("REQUIRED_EMBELLISH_02").intValue;
        currentObjective.RequiredEmbellish03 = element.GetIntNodeSafe("REQUIRED_EMBELLISH_03").intValue;
        currentObjective.RequiredEmbellish04 = element.GetIntNodeSafe("REQUIRED_EMBELLISH_04").intValue;
        currentObjective.RequiredEmbellish05 = element.GetIntNodeSafe("REQUIRED_EMBELLISH_05").intValue;
        currentObjective.RequiredEmbellish06 = element.GetIntNodeSafe("REQUIRED_EMBELLISH_06").intValue;
        currentObjective.RequiredFirstSpruceUp = element.GetIntNodeSafe("REQUIRED_MAMMOTH").intValue;
        currentObjective.RequiredSecondSpruceUp = element.GetIntNodeSafe("REQUIRED_TRICERATOPS").intValue;
        currentObjective.RequiredBridgesRepaired = element.GetIntNodeSafe("REQUIRED_BRIDGE_REPAIRED").intValue;
		
		// Misc Objective
        currentObjective.RequiredRockObstacle = element.GetIntNodeSafe("REQUIRED_ROCK_OBSTACLE").intValue;
        currentObjective.RequiredCarnivorousPlant = element.GetIntNodeSafe("REQUIRED_CARNIVOROUS_PLANT").intValue;
        currentObjective.RequiredFoodEgg = element.GetIntNodeSafe("REQUIRED_FOOD_EGG").intValue;
        currentObjective.RequiredFastEgg = element.GetIntNodeSafe("REQUIRED_FAST_EGG").intValue;
        currentObjective.RequiredSlowEgg = element.GetIntNodeSafe("REQUIRED_SLOW_EGG").intValue;
        currentObjective.RequiredStoneEgg = element.GetIntNodeSafe("REQUIRED_STONE_EGG").intValue;
        currentObjective.RequiredBeartrapPlant = element.GetIntNodeSafe("REQUIRED_TREASURE_PLANT").intValue;
        currentObjective.RequiredTreasure = element.GetIntNodeSafe("REQUIRED_TREASURE").intValue;
        currentObjective.RequiredHiddenTreasure = element.GetIntNodeSafe("REQUIRED_HIDDEN_TREASURE").intValue;
        currentObjective.RequiredObjectBuilding = element.GetIntNodeSafe("REQUIRED_OBJECT_BUILDING").intValue;

        currentObjective.RequiredSaberToothCleared = element.GetIntNodeSafe("REQUIRED_SABER_TOOTH_CLEARED").intValue;
        currentObjective.RequiredPortActivated = element.GetIntNodeSafe("REQUIRED_PORT_ACTIVATED").intValue;
        currentObjective.RequiredCrocodileCleared = element.GetIntNodeSafe("REQUIRED_CROCODILE_CLEARED").intValue;
        currentObjective.RequiredSaberToothFed = element.GetIntNodeSafe("REQUIRED_SABER_TOOTH_FED").intValue;

        currentObjective.RequiredMarketDeal = element.GetIntNodeSafe("REQUIRED_MARKET_DEAL").intValue;
        currentObjective.RequiredPortDeal = element.GetIntNodeSafe("REQUIRED_PORT_DEAL").intValue;
        currentObjective.RequiredAnyEgg = element.GetIntNodeSafe("REQUIRED_ANY_EGG").intValue;

        currentObjective.RequiredXGoldFromMarket = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_MARKET").intValue;
        currentObjective.RequiredXGoldFromTemple = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_TEMPLE").intValue;

        currentObjective.RequiredEmbellishAny_Harvested = element.GetIntNodeSafe("REQUIRED_EMBELLISH_ANY_HARVESTED").intValue;
        currentObjective.RequiredEmbellish01_Harvested = element.GetIntNodeSafe("REQUIRED_EMBELLISH_01_HARVESTED").intValue;
        currentObjective.RequiredEmbellish02_Harvested = element.GetIntNodeSafe("REQUIRED_EMBELLISH_02_HARVESTED").intValue;
        currentObjective.RequiredEmbellish03_Harvested = element.GetIntNodeSafe("REQUIRED_EMBELLISH_03_HARVESTED").intValue;
        currentObjective.RequiredEmbellish04_Harvested = element.GetIntNodeSafe("REQUIRED_EMBELLISH_04_HARVESTED").intValue;
        currentObjective.RequiredEmbellish05_Harvested = element.GetIntNodeSafe("REQUIRED_EMBELLISH_05_HARVESTED").intValue;
        currentObjective.RequiredEmbellish06_Harvested = element.GetIntNodeSafe("REQUIRED_EMBELLISH_06_HARVESTED").intValue;

        // The REQUIRED_X_GOLD_FROM_ANY key fills the embellishment-wide gold target.
        currentObjective.RequiredXGoldFromEmbellishAny = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_ANY").intValue;

        currentObjective.RequiredXGoldFromEmbellish01 = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_EMBELLISH_01").intValue;

        currentObjective.RequiredXGoldFromEmbellish02 = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_EMBELLISH_02").intValue;

        currentObjective.RequiredXGoldFromEmbellish03 = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_EMBELLISH_03").intValue;

        currentObjective.RequiredXGoldFromEmbellish04 = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_EMBELLISH_04").intValue;

        currentObjective.RequiredXGoldFromEmbellish05 = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_EMBELLISH_05").intValue;

        currentObjective.RequiredXGoldFromEmbellish06 = element.GetIntNodeSafe("REQUIRED_X_GOLD_FROM_EMBELLISH_06").intValue;

        currentObjective.RequiredNomadDealerPaid = element.GetIntNodeSafe("REQUIRED_NOMAD_DEALER_PAID").intValue;
        currentObjective.RequiredNomadDealerPaidInGold = element.GetIntNodeSafe("REQUIRED_NOMAD_DEALER_PAID_IN_GOLD").intValue;
        currentObjective.RequiredNomadDealerPaidInStone = element.GetIntNodeSafe("REQUIRED_NOMAD_DEALER_PAID_IN_STONE").intValue;

        currentObjective.RequiredXGoldNomadDealer = element.GetIntNodeSafe("REQUIRED_X_GOLD_TO_NOMAD_DEALER").intValue;
        currentObjective.RequiredXStoneNomadDealer = element.GetIntNodeSafe("REQUIRED_X_STONE_TO_NOMAD_DEALER").intValue;

        currentObjective.RequiredZeroResource = element.GetIntNodeSafe("REQUIRED_ZERO_RESOURCE").intValue;

        // Registration happens before the return, so the objective is already active in both
        // modes, even when the editor also stores it.
        ObjectiveManager.AddObjective(currentObjective);
		
		return currentObjective;
	}
}
