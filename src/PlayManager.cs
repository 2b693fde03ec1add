/*
 * The play session's manager, reachable through Instance; MultiPlayManager extends it for
 * network play.
 */
using UnityEngine;

public class PlayManager : MonoBehaviour
{
    public static PlayManager Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this;
    }
}
