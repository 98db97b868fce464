/*
 * The side whose turn it is: Blue is the room owner, Red the player who joined.
 */
public enum PlayerTurn
{
	Blue,
	Red
}
