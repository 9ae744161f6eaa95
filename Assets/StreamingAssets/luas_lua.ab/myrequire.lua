-- myrequire(name): require a module, logging the first time each name is asked for.
local required = {}

function myrequire(name)
    if not required[name] then
        required[name] = true
        print("myrequire " .. name)
    end
    return require(name)
end
