// When a node's, act's or event's description is spoken by itself.
public enum LPresentType
{
    Always, // every time
    FirstTime, // until it has been spoken once
    Never, // only when the player asks for it
    StartScreen // every time, and the player doesn't wait for it
}
