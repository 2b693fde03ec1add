/*
 * The stages of a multiplayer round, sent to clients as an int by
 * MultiPlayShareData.ChangeGameStateClientRpc. No caller names a stage yet.
 */
public enum GameState
{
}
