-- The entry script LuaClient runs; the game's own scripts are not in this repository.
function Main()
end
