/// <summary>
/// The Lua global functions that C# calls; GameInit binds each constant to the function of that name.
/// </summary>
public class EventNames
{
    public const string UpdateGame = "update_game";
    public const string OnApplicationPause = "callback_on_application_pause";
    public const string OnApplicationFocus = "callback_on_application_focus";
    public const string GoalEventMessage = "callback_goal_event_message";
    public const string BowlingObstacleCollision = "callback_bowling_obstacle_collision";
    public const string MemberMemberCollision = "callback_member_member_collision";
    public const string MemberObstacleCollision = "callback_member_obstacle_collision";
    public const string WeaponMemberCollision = "callback_weapon_member_collision";
}
