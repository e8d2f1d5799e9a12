/*
 * One MainLevel instance holds the level's progress. CrankDowned marks the castle path as open and
 * hides its blocking object, and RescuePricess moves on to the next scene in build order.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

public class MainLevel : MonoBehaviour
{
    public static MainLevel instance;
    public GameObject castlePathwayBlock;
    private void Awake()
    {
        // A second copy destroys its whole GameObject, so the first one stays as instance.
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    public bool HouseKeyAcquired { get; private set; }
    public bool HouseUnlocked { 
        get => HouseKeyAcquired; 
    }

    public bool CastlePathwayCrankDown { get; private set; }
    public bool CastlePathwayUnlocked { 
        get => CastlePathwayCrankDown;
    }

    public void CrankDowned() {
        CastlePathwayCrankDown = true;
        castlePathwayBlock.SetActive(false);
    }

    public void RescuePricess()
    {
        GameManager.instance.SwitchToLevel(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
