// Stand-in for the game's server, used for local play and tests: players, the waiting room and the
// rooms with their moves are kept in memory only, and every answer is the text the client parses.

// A game between two players, with the moves (punchline IDs) sent so far.
class Room
{
    public int Id, FirstPlayer, SecondPlayer, Seed;
    public bool Closed;
    public List<(int Player, int Punchline)> Moves = new List<(int Player, int Punchline)>();
    public Dictionary<int, int> Seen = new Dictionary<int, int>(); // player -> moves already given to it

    public bool Has(int player) => player == FirstPlayer || player == SecondPlayer;
}

// The server's state and its routes, all under /v-1-0-0/ (ValuesManager.fullserverURL).
class GameState
{
    private const string Version = "v-1-0-0";

    private readonly Dictionary<int, string> _players = new Dictionary<int, string>();
    private readonly List<(int Player, string FileVersion)> _waiting = new List<(int Player, string FileVersion)>();
    private readonly Dictionary<int, Room> _matches = new Dictionary<int, Room>();
    private readonly Dictionary<int, Room> _rooms = new Dictionary<int, Room>();
    private int _nextPlayer = 1;
    private int _nextRoom = 1;

    public (int, string) Handle(string path, Dictionary<string, string> fields)
    {
        string[] parts = path.Trim('/').Split('/');
        if (parts.Length == 2 && parts[0] == Version && parts[1] == "addnewplayer")
            return (200, AddNewPlayer(fields.GetValueOrDefault("pseudo", "Player")));

        if (parts.Length != 3 || parts[0] != Version || !int.TryParse(parts[2], out int id))
            return (404, "unknown route");

        int player = Field(fields, "playerID");
        Room room = _rooms.GetValueOrDefault(id);
        switch (parts[1])
        {
            case "findExistingPlayer": return (200, _players.ContainsKey(id) ? "true" : "false");
            case "removeplayer": return (200, RemovePlayer(id));
            case "enterwaitingroom": return (200, EnterWaitingRoom(id, fields.GetValueOrDefault("file_version", "")));
            case "exitwaitingroom": return (200, ExitWaitingRoom(id));
            case "findpartner": return (200, FindPartner(id));
            case "send": return (200, Send(room, player, Field(fields, "punchline")));
            case "receive": return (200, Receive(room, player));
            case "retrieve": return (200, Retrieve(room, player));
            case "close": return (200, Close(room));
            default: return (404, "unknown route");
        }
    }

    private static int Field(Dictionary<string, string> fields, string name) =>
        fields.TryGetValue(name, out string text) && int.TryParse(text, out int value) ? value : -1;

    private string AddNewPlayer(string pseudo)
    {
        int player = _nextPlayer++;
        _players[player] = pseudo;
        return player.ToString();
    }

    private string RemovePlayer(int player)
    {
        if (!_players.Remove(player))
            return "fail";
        ExitWaitingRoom(player);
        foreach (Room room in _rooms.Values.Where(r => r.Has(player)))
            room.Closed = true;
        return "success";
    }

    private string EnterWaitingRoom(int player, string fileVersion)
    {
        if (!_players.ContainsKey(player))
            return "fail";
        _matches.Remove(player);
        _waiting.RemoveAll(w => w.Player == player);
        _waiting.Add((player, fileVersion));
        return "success";
    }

    private string ExitWaitingRoom(int player)
    {
        // A partner already paired with this player would otherwise wait in that room forever.
        if (_matches.Remove(player, out Room room))
            room.Closed = true;
        _waiting.RemoveAll(w => w.Player == player);
        return "success";
    }

    private string FindPartner(int player)
    {
        // The client reads "true|roomID|isFirstPlayer|seed", with bool.TryParse on the first field.
        if (!_matches.TryGetValue(player, out Room room) || room.Closed)
        {
            int me = _waiting.FindIndex(w => w.Player == player);
            int other = me < 0 ? -1 : _waiting.FindIndex(w => w.Player != player && w.FileVersion == _waiting[me].FileVersion);
            if (other < 0)
                return "false";

            // The player who entered the waiting room first plays first.
            room = new Room { Id = _nextRoom++, Seed = Random.Shared.Next() };
            room.FirstPlayer = _waiting[Math.Min(me, other)].Player;
            room.SecondPlayer = _waiting[Math.Max(me, other)].Player;
            _rooms[room.Id] = room;
            _waiting.RemoveAll(w => room.Has(w.Player));
            _matches[room.FirstPlayer] = _matches[room.SecondPlayer] = room;
        }
        return "true|" + room.Id + "|" + (room.FirstPlayer == player ? "true" : "false") + "|" + room.Seed;
    }

    private string Send(Room room, int player, int punchline)
    {
        if (room == null || room.Closed || !room.Has(player) || punchline < 0)
            return "fail";
        room.Moves.Add((player, punchline));
        return "success";
    }

    private string Receive(Room room, int player)
    {
        if (room == null)
            return "end";
        if (!room.Has(player))
            return "fail";

        // Only the other player's moves that this caller has not been given yet.
        List<int> ids = room.Moves.Skip(room.Seen.GetValueOrDefault(player))
            .Where(m => m.Player != player).Select(m => m.Punchline).ToList();
        room.Seen[player] = room.Moves.Count;
        return (ids.Count == 0 ? "none" : string.Join(",", ids)) + "|" + (room.Closed ? "true" : "false");
    }

    private string Retrieve(Room room, int player)
    {
        if (room == null)
            return "deleted";
        // The caller replays all these moves, so receive does not give them again.
        if (room.Has(player))
            room.Seen[player] = room.Moves.Count;
        return string.Join(",", room.Moves.Select(m => m.Punchline));
    }

    private string Close(Room room)
    {
        if (room == null)
            return "deleted";
        // The first close ends the game; a second one (the other player leaving too) deletes the room.
        if (room.Closed)
            _rooms.Remove(room.Id);
        room.Closed = true;
        return "success";
    }
}
