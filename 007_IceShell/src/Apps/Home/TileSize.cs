/*
 * Maps tile grid slots to pixel geometry and records tile sizes in grid units. TilePosition turns
 * row, column and spans into a top-left Point and a Size using Tile.TILE_SIZE and
 * Tile.TILE_SPACER, while TileSize only stores units across and down.
 */
using System.Drawing;

namespace IceShell.Apps.Home
{
    public struct TilePosition
    {
		private readonly Point point;
        private readonly Size size;

        public TilePosition(int row, int column, int rowSpan, int colSpan)
        {
            // Each earlier column adds one tile plus one spacer, so column 2 starts at 2*TILE_SIZE
            // + 2*TILE_SPACER.
            int left = column * Tile.TILE_SIZE + column * Tile.TILE_SPACER;
            int top = row * Tile.TILE_SIZE + row * Tile.TILE_SPACER;
            // Spacers count only between the cells a tile covers: a rowSpan of 3 gives 3*TILE_SIZE
            // + 2*TILE_SPACER, and a span of 1 gives exactly TILE_SIZE.
            int height = rowSpan * Tile.TILE_SIZE + (rowSpan - 1) * Tile.TILE_SPACER;
            int width = colSpan * Tile.TILE_SIZE + (colSpan - 1) * Tile.TILE_SPACER;

            point = new Point(left, top);
            size = new Size(width, height);
        }

        public Point TilePoint
        {
            get { return this.point; }
        }

        public Size TileSize
        {
            get { return this.size; }
        }
    }

	 public struct TileSize
	 {
		 private readonly int across;
		 private readonly int down;

		 public TileSize(int unitsAcross, int unitsDown)
		 {
			 across = unitsAcross;
			 down = unitsDown;
		 }

		 public int UnitsAcross
		 {
			 get { return this.across; }
		 }

		 public int UnitsDown
		 {
			 get { return this.down; }
		 }

         /// <summary>
         /// A default TileSize holds 0 and 0, so it has no value; both units must be positive.
         /// </summary>
         public bool HasValue()
         {
           return across > 0 && down > 0 ;
         }
		 /// <summary>
		 /// Compares field by field, so TileSize(2,1) and TileSize(1,2) do not match.
		 /// </summary>
		 public bool Compare(TileSize compareSize)
		 {
			 return (this.across == compareSize.UnitsAcross) && (this.down == compareSize.UnitsDown);
		 }
     }
}
