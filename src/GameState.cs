/*
 * The stages of a multiplayer round, sent to clients as an int by
 * MultiPlayShareData.ChangeGameStateClientRpc.
 */
public enum GameState
{
    Ready,
    Play,
    Result,
}
