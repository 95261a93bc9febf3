-- The entry script LuaClient runs; the game's own scripts are not in this repository.
function Main()
end

-- Where CGameSession.Init connects: the game-server stand-in on this machine (see the README).
NetConnectionInfo = {}
function InitNetwork()
    NetConnectionInfo = { ip = "127.0.0.1", port = 29000, statusdIP = "127.0.0.1", statusdPort = 29001, username = "guest", password = "guest" }
end
