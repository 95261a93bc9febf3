-- Stand-in for tolua#'s Lua-side runtime: the class tables that C# objects, enums and static
-- libraries are bound to, and the wrapper that raises a C# callback's recorded error with error().
local ERR, gc, eq, tostr = ...
local classes = {}
local ubox = setmetatable({}, { __mode = "v" })
local rawget, rawequal, error, tostring = rawget, rawequal, error, tostring

local function pass(a, ...)
    if rawequal(a, ERR) then error((...), 2) end
    return a, ...
end

local function wrap(f)
    return function(...) return pass(f(...)) end
end
eq, tostr = wrap(eq), wrap(tostr)

-- Walks the class, then every registered base of it, for a function, a field or a getter.
local function lookup(c, obj, k)
    local bases, i, n = rawget(c, ".bases"), 0, nil
    repeat
        if c then
            local v = rawget(c, k)
            if v ~= nil then return v end
            local g = rawget(c, ".get")[k]
            if g ~= nil then return g(obj) end
        end
        i = i + 1
        n = bases[i]
        c = n and classes[n]
    until n == nil
end

local function assign(c, obj, k, v)
    local bases, i, n = rawget(c, ".bases"), 0, nil
    repeat
        if c then
            local s = rawget(c, ".set")[k]
            if s ~= nil then return s(obj, v) end
        end
        i = i + 1
        n = bases[i]
        c = n and classes[n]
    until n == nil
    error("field or property '" .. tostring(k) .. "' does not exist", 2)
end

local function newclass(name, fullname, bases)
    local c = { [".name"] = name, [".bases"] = bases, [".get"] = {}, [".set"] = {} }
    c.__index = function(o, k) return lookup(c, o, k) end
    c.__newindex = function(o, k, v) return assign(c, o, k, v) end
    c.__gc, c.__eq, c.__tostring = gc, eq, tostr
    if fullname then classes[fullname] = c end
    return setmetatable(c, { __index = c.__index, __newindex = c.__newindex })
end

local function getpath(name)
    local v = _G
    for part in string.gmatch(name, "[^%.]+") do
        if type(v) ~= "table" and type(v) ~= "userdata" then return nil end
        v = v[part]
    end
    return v
end

return wrap, newclass, ubox, getpath
