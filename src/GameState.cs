/*
 * Holds the current game mode in one scene component, and static code reads and writes it through
 * State. Instance finds that component by the object name GameState the first time it is needed.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    public enum e_GameState
    {
        Wrapper = 0,
        ConvoyEncounter,
        PatrolMap,
        Tutorial,
        Loading
    }

    public e_GameState m_gameState;

    static GameState instance = null;

    public static e_GameState State
    {
        get { return Instance.m_gameState; }
        set { Instance.m_gameState = value; }
    }

    public static GameState Instance
    {
        get
        {
            // Instance returns null when no object named GameState exists. The lookup runs again
            // on every later call until one is found, and State reads through it without a check.
            if (instance == null)
            {
                GameObject gameStateObj = GameObject.Find("GameState");

                if (gameStateObj)
                {
                    instance = gameStateObj.GetComponent<GameState>();
                }
            }

            return instance;
        }
    }

    public void OnApplicationQuit()
    {
        instance = null;
    }

    void Awake()
    {
        //destroy any duplicate game state gameobjects that might have been hanging around.
        GameState[] otherGameStates = FindObjectsOfType(typeof(GameState)) as GameState[];

        // A length of 1 means only this component exists, so nothing is destroyed. Otherwise every
        // other GameState's whole GameObject is destroyed, and failures are logged rather than
        // stopping the loop.
        if (otherGameStates.Length > 1)
        {
            for (int i = otherGameStates.Length - 1; i >= 0; i--)
            {
                try
                {
                    if (otherGameStates[i] != this)
                    {
                        Destroy(otherGameStates[i].gameObject);
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("GameState delete error: " + ex.ToString());
                }
            }
        }

    }

    void Update()
    {
    }

}
