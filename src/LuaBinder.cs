using LuaInterface;

public static class LuaBinder
{
	// Registers every generated wrap with the Lua state (called from LuaClient.Bind).
	public static void Bind(LuaState L)
	{
		ServerDataDictWrap.Register(L);
		Singleton_ABResourcesWrap.Register(L);
		Singleton_AssetManagerWrap.Register(L);
		Singleton_FightManagerWrap.Register(L);
		Singleton_FightMusicManagerWrap.Register(L);
	}
}
