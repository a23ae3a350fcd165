/// <summary>
/// Board cell coordinates of the 7x5 link-match board, made once and shared by every block:
/// Grid is the plain column/row, Hex the axial coordinate of the same cell (columns shifted
/// every other one, as the board draws them). Both maps are indexed [row, column].
/// </summary>
public static class BlockCoordinate
{
    public const int Columns = 7;
    public const int Rows = 5;

    public class Grid
    {
        public readonly int x;
        public readonly int y;

        public Grid(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class Hex
    {
        public readonly int q;
        public readonly int r;

        public Hex(int q, int r)
        {
            this.q = q;
            this.r = r;
        }

        public int Distance(Hex other)
        {
            int dq = q - other.q;
            int dr = r - other.r;
            return (System.Math.Abs(dq) + System.Math.Abs(dr) + System.Math.Abs(dq + dr)) / 2;
        }
    }

    public static readonly Grid[,] GridMap = MakeGrid();
    public static readonly Hex[,] HexMap = MakeHex();

    private static Grid[,] MakeGrid()
    {
        Grid[,] map = new Grid[Rows, Columns];
        for (int y = 0; y < Rows; y++)
            for (int x = 0; x < Columns; x++)
                map[y, x] = new Grid(x, y);
        return map;
    }

    private static Hex[,] MakeHex()
    {
        Hex[,] map = new Hex[Rows, Columns];
        for (int y = 0; y < Rows; y++)
            for (int x = 0; x < Columns; x++)
                map[y, x] = new Hex(x, y - (x - (x & 1)) / 2);
        return map;
    }
}
