/*
 * Unity component that steps the game's managers every frame, resets them all when a level loads
 * and then starts the scenario, and sets up the resource display and objectives once configuration
 * is loaded.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ServiceManager : MonoBehaviour
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void Update()
    {
        // Game logic advances only while the time scale is above zero; depth and ray casting below
        // still update when it is zero.
        if (Time.timeScale > 0)
        {
            ScenarioManager.Update();
            BuildingManager.Instance().Update();
            CharacterManager.Instance().Update();
            ObjectiveManager.Update();
        }

        ZManager.Update();
        RayCasterManager.Instance().Update();
    }

    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnLevelWasLoaded(int level)
    {
        ScenarioManager.OnLevelWasLoaded(level);
        RouteEngine.OnLevelWasLoaded(level);
        CharacterManager.OnLevelWasLoaded(level);
        ObjectiveManager.OnLevelWasLoaded(level);
        BuildingManager.OnLevelWasLoaded(level);
        ZManager.OnLevelWasLoaded(level);
        SpriteSet.OnLevelWasLoaded(level);
        RayCasterManager.OnLevelWasLoaded(level);
        AudioManager.OnLevelWasLoaded(level);
        PauseManager.OnLevelWasLoaded(level);

        // Runs last, after every subsystem above has handled the new level.
        ScenarioManager.ActivateScenario();
    }

    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnConfigLoaded()
    {
        ResourceGUI res = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
        res.Init();
        ObjectiveManager.Init();
    }
}
