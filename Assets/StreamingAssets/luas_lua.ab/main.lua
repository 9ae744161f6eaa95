-- Game entry: C# calls init_game once, then the event functions below by name (EventNames).
local cjson = myrequire("cjson")

frame_count = 0

local events = {}

function events.update_game()
    frame_count = frame_count + 1
    if frame_count == 1 or frame_count % 100 == 0 then
        print("update_game frame " .. frame_count)
    end
end

function events.callback_on_application_pause(is_pause)
    print("callback_on_application_pause " .. tostring(is_pause))
end

function events.callback_on_application_focus(is_focus)
    print("callback_on_application_focus " .. tostring(is_focus))
end

function events.callback_goal_event_message(json)
    local data = cjson.decode(json)
    print("callback_goal_event_message ball " .. tostring(data.ball) .. " goal " .. tostring(data.goal))
end

function events.callback_bowling_obstacle_collision(other_id, obstacle_id)
    print("callback_bowling_obstacle_collision " .. tostring(other_id) .. " " .. tostring(obstacle_id))
end

function events.callback_member_member_collision(id, other_id)
    print("callback_member_member_collision " .. tostring(id) .. " " .. tostring(other_id))
end

function events.callback_member_obstacle_collision(id, obstacle_id)
    print("callback_member_obstacle_collision " .. tostring(id) .. " " .. tostring(obstacle_id))
end

function events.callback_weapon_member_collision(id, member_id)
    print("callback_weapon_member_collision " .. tostring(id) .. " " .. tostring(member_id))
end

for name, func in pairs(events) do
    _G[name] = func
end

function init_game(type)
    print("init_game type " .. tostring(type))
end

-- The action file: the scripts path and the sorted names of the functions C# can call.
function out_action_file(path)
    local actions = {}
    for name in pairs(events) do
        actions[#actions + 1] = name
    end
    table.sort(actions)
    return cjson.encode({ path = path, actions = actions })
end
