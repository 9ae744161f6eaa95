using LuaInterface;

public static class APP
{
    public static ABResources ABResources => Singleton<ABResources>.GetInstance();
    public static EventManager EventManager => Singleton<EventManager>.GetInstance();
    public static LuaState LuaState;
    // Set by GameInit once the Lua functions are bound.
    public static bool GameInit;
}
