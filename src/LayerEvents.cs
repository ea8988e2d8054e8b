/*
 * Loads a tile map from text and answers questions about it by world position. MapToIntArray turns
 * one comma-separated layer of the text into a jagged array indexed [column][row], and the other
 * methods take that array and convert world coordinates into tile indexes, counting rows downward
 * along negative y. getCellTypeFromPosition classifies the surface under a point, splitting
 * diagonal tiles by the side of the diagonal the point lies on, and getGridPositions scans the
 * whole map for marker tiles and returns their world coordinates.
 */
using UnityEngine;
using System;

public class LayerEvents : MonoBehaviour
{

    /// <summary>
    /// Layer 0 is read from the start of the text up to the first ':', and layer 1 from that ':' up
    /// to the next '.'; any other layer value skips the loop and returns a map of zeros. A value is
    /// stored only when a comma follows it, and cells left unfilled stay 0. A non-numeric value,
    /// more than columns*rows values, null text or a missing terminator throws, and the exception
    /// is caught, so the method returns null.
    /// </summary>
    public static int[][] MapToIntArray(string mapText, int columns, int rows, int layer)
    {

        int[] cellArray = new int[columns * rows];

        //create int array from text
        int[][] level = new int[columns][];

        for (int i = 0; i < columns; i++)
        {
            level[i] = new int[rows];
        }

        int gridCounter = 0;

        string buffer = null;
        try
        {
            char[] charMapArray = mapText.ToCharArray();
            int textCounter = 0;

            // Stops on the ':' itself; the loop below then starts there, and the ':' is neither
            // appended nor stored.
            if (layer == 1)
            {
                while (charMapArray[textCounter] != ':')
                {
                    textCounter++;
                }
            }

            while ((charMapArray[textCounter] != ':' && layer == 0) || (charMapArray[textCounter] != '.' && layer == 1))
            {
                if (charMapArray[textCounter] == ',' && buffer != null)
                {
                    // The null test skips empty fields, so ",," stores nothing.
                    cellArray[gridCounter] = System.Convert.ToInt32(buffer);
                    gridCounter++;
                    buffer = null;
                }
                else if (charMapArray[textCounter] != ',' && charMapArray[textCounter] != ':')
                {
                    // Appending a char to a null string starts a new one-character string; every
                    // character other than ',' and ':' goes into the buffer.
                    buffer += charMapArray[textCounter];
                }
                textCounter++;
            }

            //transfer array to 2D map array
            for (int i = 0; i < cellArray.Length; i++)
            {
                // Values are laid out row by row: with columns = 4, index 6 gives x = 2, y = 1 and
                // is stored in level[2][1].
                int x = i % columns;
                int y = (i - x) / columns;
                level[x][y] = cellArray[i];
            }

            return level;
        }
        catch (Exception e)
        {
            Console.WriteLine("Exception caught trying to load map: " + e);
            level = null;
            return level;
        }
    }

    /// <summary>
    /// Integer division finds the tile, and posY is negated because rows run down along negative y:
    /// with tiles 32 wide and high, (70, -40) reads map[2][1]. Division truncates toward zero, so x
    /// from -31 to -1 still gives column 0. An index past the array throws; that exception is
    /// caught, printed, and the method returns -1. The int value is narrowed to short.
    /// </summary>
    public static short getCellFromPosition(int[][] map, int posX, int posY, int tileSizeX, int tileSizeY)
    {
        short cell;

        try
        {
            cell = (short)map[posX / tileSizeX][-posY / tileSizeY];
        }
        catch (IndexOutOfRangeException ir)
        {
            print(ir);
            return -1;
        }

        return cell;
    }

    /// <summary>
    /// The cell code is checked three times. The first switch types whole tiles, the second finds
    /// the point's offset inside diagonally split tiles, and the third picks a type by the side of
    /// the diagonal. The whole-tile and split code sets are disjoint, so no cell is typed by both.
    /// Codes in neither set, including -1 for points off the map, leave type 0.
    /// </summary>
    public static sbyte getCellTypeFromPosition(int[][] map, int posX, int posY, int tileSizeX, int tileSizeY)
    {
        sbyte type = 0; // the terrain itself
        //1 for sand
        //2 for pisting right
        //3 for pisting left 
        //4 for pitlane left
        //5 for pitlane right
        //6 for pisting up
        //7 for pisting down
        //8 for pitlane up
        //9 for pitlane down

        int cell = 0;

        cell = getCellFromPosition(map, posX, posY, tileSizeX, tileSizeY);

        int reminderX = -1;
        int reminderY = -1;


        switch (cell)
        {
            case 59:
            case 60:
            case 61:
            case 62:
            case 63:
            case 64:
            case 65:
            case 66:
                {
                    type = 1;
                    break;
                }
            case 79:
                {
                    type = 2;
                    break;
                }
            case 136:
            case 137:
            case 138:
            case 139:
            case 140:
            case 141:
            case 142:
            case 143:
                {
                    type = 9;
                    break;
                }
            case 96:
                {
                    type = 5;
                    break;
                }
            case 98:
            case 124:
                {
                    type = 3;
                    break;
                }
            case 100:
            case 126:
                {
                    type = 4;
                    break;
                }
            case 97:
                {
                    type = 8;
                    break;
                }
            case 99:
            case 125:
                {
                    type = 6;
                    break;
                }
            case 101:
            case 127:
                {
                    type = 7;
                    break;
                }
        }

        switch (cell)
        {
            case 55:
            case 56:
            case 57:
            case 58:
            case 75:
            case 76:
            case 77:
            case 78:
            case 80:
            case 81:
            case 82:
            case 83:
            case 84:
            case 85:
            case 86:
            case 87:
            case 102:
            case 103:
            case 104:
            case 105:
            case 106:
            case 107:
            case 108:
            case 109:
            case 110:
            case 111:
            case 112:
            case 113:
            case 114:
            case 115:
            case 116:
            case 117:
            case 128:
            case 129:
            case 130:
            case 131:
            case 132:
            case 133:
            case 134:
            case 135:
                {
                    // The offset inside the tile is the position minus its tile's origin: with
                    // tiles 32 wide and high, posX 70 gives 6 and posY -40 gives 8. The third
                    // switch lists only codes from this switch, so it never sees the -1 defaults.
                    reminderX = posX - posX / tileSizeX * tileSizeX;
                    reminderY = -posY - (-posY / tileSizeY) * tileSizeY;
                    break;
                }
        }

        switch (cell)
        {
            case 55:
            case 75:
            case 80:
            case 84:
                {
                    // This test uses the anti-diagonal, with Race.TILE_SIZE_X as the tile width.
                    // It holds when reminderX + reminderY is at most that width, in the half that
                    // contains the offset (0, 0). With width 32, offset (10, 5) gives 5 <= 22, so
                    // the point is sand.
                    if (reminderY <= Race.TILE_SIZE_X - reminderX)
                    {
                        type = 1;
                    }
                    break;
                }
            case 58:
            case 78:
            case 83:
            case 87:
                {
                    // This is the opposite half of the same diagonal; points exactly on the line
                    // pass as well, because both tests include equality.
                    if (reminderY >= Race.TILE_SIZE_X - reminderX)
                    {
                        type = 1;
                    }
                    break;
                }
            case 102:
            case 106:
                {
                    if (reminderY <= Race.TILE_SIZE_X - reminderX)
                    {
                        type = 2;
                    }
                    break;
                }
            // For these codes the other half becomes sand, whereas the codes above leave it at 0.
            case 110:
            case 114:
                {
                    if (reminderY <= Race.TILE_SIZE_X - reminderX)
                    {
                        type = 2;
                    }
                    else
                    {
                        type = 1;
                    }
                    break;
                }
            case 105:
            case 109:
                {
                    if (reminderY >= Race.TILE_SIZE_X - reminderX)
                    {
                        type = 2;
                    }
                    break;
                }
            case 113:
            case 117:
                {
                    if (reminderY >= Race.TILE_SIZE_X - reminderX)
                    {
                        type = 2;
                    }
                    else
                    {
                        type = 1;
                    }
                    break;
                }
            case 128:
            case 132:
                {
                    if (reminderY >= Race.TILE_SIZE_X - reminderX)
                    {
                        type = 9;
                    }
                    else
                    {
                        type = 1;
                    }
                    break;
                }
            case 131:
            case 135:
                {
                    if (reminderY <= Race.TILE_SIZE_X - reminderX)
                    {
                        type = 9;
                    }
                    else
                    {
                        type = 1;
                    }
                    break;
                }
            // From here the main diagonal is used: reminderY at most reminderX is the half that
            // touches the edge where reminderY is 0, so offset (20, 5) qualifies and (5, 20) does
            // not.
            case 56:
            case 76:
            case 81:
            case 85:
                {
                    if (reminderY <= reminderX)
                    {
                        type = 1;
                    }
                    break;
                }
            case 57:
            case 77:
            case 82:
            case 86:
                {
                    if (reminderY >= reminderX)
                    {
                        type = 1;
                    }
                    break;
                }
            case 103:
            case 107:
                {
                    if (reminderY <= reminderX)
                    {
                        type = 2;
                    }
                    break;
                }
            case 111:
            case 115:
                {
                    if (reminderY <= reminderX)
                    {
                        type = 2;
                    }
                    else
                    {
                        type = 1;
                    }
                    break;
                }
            case 104:
            case 108:
                {
                    if (reminderY >= reminderX)
                    {
                        type = 2;
                    }
                    break;
                }
            case 112:
            case 116:
                {
                    if (reminderY >= reminderX)
                    {
                        type = 2;
                    }
                    else
                    {
                        type = 1;
                    }
                    break;
                }
            // Here sand is the half with reminderY at most reminderX, and the other half is type
            // 9.
            case 129:
            case 133:
                {
                    if (reminderY <= reminderX)
                    {
                        type = 1;
                    }
                    else
                    {
                        type = 9;
                    }
                    break;
                }
            case 130:
            case 134:
                {
                    if (reminderY >= reminderX)
                    {
                        type = 1;
                    }
                    else
                    {
                        type = 9;
                    }
                    break;
                }
        }

        return type;
    }

    /// <summary>
    /// Scans every tile column by column, turns each tile into its origin's world coordinates, and
    /// reads it back through getCellFromPosition; with tiles 32 wide and high, x = 3, y = 2 gives
    /// (96, -64) and map[3][2]. Codes 118 to 123 fill slots 0 to 5. 98 or 124 fills slot 6, 100 or
    /// 126 fills slot 7, and 96 fills slot 8. If a code appears more than once, the last position
    /// in scan order wins, and a slot that is never found stays (0, 0).
    /// </summary>
    public static int[][] getGridPositions(int[][] map, int columns, int rows, int tileSizeX, int tileSizeY)
    {
        int[][] gridPositions = new int[9][]; // assuming 9 grid positions
        for (int i = 0; i < 9; i++)
        {
            gridPositions[i] = new int[2];
        }
        for (int x = 0; x < columns; x++)
        {
            for (int y = 0; y < rows; y++)
            {
                int realPosX = x * tileSizeX;
                int realPosY = -y * tileSizeY; //Because y axis is inverted in original array
                int cell = getCellFromPosition(map, realPosX, realPosY, tileSizeX, tileSizeY);


                switch (cell)
                {
                    case 123:
                        {
                            gridPositions[5][0] = realPosX;
                            gridPositions[5][1] = realPosY;
                            break;
                        }
                    case 122:
                        {
                            gridPositions[4][0] = realPosX;
                            gridPositions[4][1] = realPosY;
                            break;
                        }
                    case 121:
                        {
                            gridPositions[3][0] = realPosX;
                            gridPositions[3][1] = realPosY;
                            break;
                        }
                    case 120:
                        {
                            gridPositions[2][0] = realPosX;
                            gridPositions[2][1] = realPosY;
                            break;
                        }
                    case 119:
                        {
                            gridPositions[1][0] = realPosX;
                            gridPositions[1][1] = realPosY;
                            break;
                        }
                    case 118:
                        {
                            gridPositions[0][0] = realPosX;
                            gridPositions[0][1] = realPosY;
                            break;
                        }
                    case 124:
                    case 98:
                        {
                            gridPositions[6][0] = realPosX;
                            gridPositions[6][1] = realPosY;
                            break;
                        }
                    case 126:
                    case 100:
                        {
                            gridPositions[7][0] = realPosX;
                            gridPositions[7][1] = realPosY;
                            break;
                        }
                    case 96:
                        {
                            gridPositions[8][0] = realPosX;
                            gridPositions[8][1] = realPosY;
                            break;
                        }
                    case 97:
                    case 99:
                        { break; }
                }
            }
        }
        return gridPositions;
    }
}
