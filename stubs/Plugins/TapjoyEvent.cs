/*
 * Stand-in of the Tapjoy SDK's TapjoyEvent: the type only, named by the game's ITapjoyEvent,
 * which nothing implements.
 */
public class TapjoyEvent
{
}
