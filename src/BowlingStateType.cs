// Bowling touch states; Lua passes them as numbers (2 released ends the interaction).
public enum BowlingStateType
{
    Idle = 0,
    Aim = 1,
    Throw = 2,
}
