/*
 * Keeps a cursor over a grid of integer choices for the menus. Rows are arrays that may differ in
 * length, and cells equal to EmptyChoice are holes the cursor skips. Each move method steps one
 * cell and recurses past holes. With loop on, a move wraps to the opposite edge; with it off, the
 * cursor stays at the edge. CurrentChoice reads the grid at the cursor, so callers read it after
 * moving.
 */
using System;

namespace BattleHighSB.Menu
{
    //Used to organize a list of data for use in the menus
    public class BHMenuList {
        
        /// <summary>
        /// Indexed as choices[row][col]; the constructors keep the caller's array itself.
        /// </summary>
        private int[][] choices;
        private int currentChoice;
        private int currentCol;
        private int currentRow;
        private bool loop;

        public int Rows { get { return choices.Length; } }
        /// <summary>
        /// Rows can be ragged, so the column count depends on the current row.
        /// </summary>
        public int Cols { get { return choices[currentRow].Length; } }
        public int CurrentCol { get { return currentCol; } set { currentCol = value; } }
        public int CurrentRow { get { return currentRow; } set { currentRow = value; } }
        /// <summary>
        /// Read from the grid on each access, so it returns EmptyChoice if the cursor stands on a
        /// hole.
        /// </summary>
        public int CurrentChoice { get { return choices[currentRow][currentCol]; } }

        /// <summary>
        /// int.MinValue marks a hole, so menus cannot use it as a real choice.
        /// </summary>
        public static readonly int EmptyChoice = int.MinValue;

        /// <summary>
        /// The cursor starts at row 0, column 0.
        /// </summary>
        public BHMenuList(int[][] choices, bool loop)
        {
            this.choices = choices;
            this.loop = loop;
        }
        public BHMenuList(int[][] choices, bool loop, int startCol, int startRow)
        {
            this.choices = choices;
            this.loop = loop;
            currentCol = startCol;
            currentRow = startRow;
        }

        /// <summary>
        /// Takes the row first, then the column. An out-of-range index is written to the console
        /// and int.MaxValue is returned instead of throwing.
        /// </summary>
        public int GetColRow(int row, int col)
        {
            try
            {
                return choices[row][col];
            } catch(IndexOutOfRangeException ex)
            {
                Console.Write(ex);
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Moves down one row in the current column and recurses past holes. The target row must
        /// have a cell at currentCol, or indexing throws. Without loop, a hole in the last row
        /// leaves the cursor on EmptyChoice. With loop, a column made only of holes recurses
        /// forever. Example with loop and rows {1}, {EmptyChoice}, {3}: from row 0 the cursor lands
        /// on row 2, and the next move wraps to row 0.
        /// </summary>
        public void moveDown()
        {
            if (currentRow + 1 < choices.Length)
            {
                currentRow++;
                if (choices[currentRow][currentCol] == BHMenuList.EmptyChoice)
                {
                    moveDown();
                }
            }
            else if (loop)
            {
                currentRow = 0;
                if (choices[currentRow][currentCol] == BHMenuList.EmptyChoice)
                {
                    moveDown();
                }
                else
                {
                    currentChoice = choices[currentRow][currentCol];
                }
            }
            else
            {
                currentChoice = choices[currentRow][currentCol];
            }

        }

        /// <summary>
        /// Works like moveDown in reverse, wrapping from row 0 to the last row.
        /// </summary>
        public void moveUp()
        {
            if (currentRow - 1 >= 0)
            {
                currentRow--;
                if (choices[currentRow][currentCol] == BHMenuList.EmptyChoice)
                {
                    moveUp();
                }
            }
            else if (loop)
            {
                currentRow = choices.Length - 1;
                if (choices[currentRow][currentCol] == BHMenuList.EmptyChoice)
                {
                    moveUp();
                }
                else
                {
                    currentChoice = choices[currentRow][currentCol];
                }
            }
            else
            {
                currentChoice = choices[currentRow][currentCol];
            }
        }

        public BHMenuList Clone(int StartCol, int StartRow)
        {
            // Array.Clone is shallow: the copy gets its own outer array but shares the row arrays,
            // so a cell changed in one list shows in the other.
            BHMenuList newBHML = new BHMenuList((int[][])choices.Clone(), this.loop);
            newBHML.currentCol = StartCol;
            newBHML.currentRow = StartRow;

            return newBHML;
        }

        /// <summary>
        /// Same rules as moveDown, along the current row; wrapping goes to that row's last column.
        /// </summary>
        public void moveLeft()
        {
            if (currentCol - 1 >= 0)
            {
                currentCol--;
                if (choices[currentRow][currentCol] == BHMenuList.EmptyChoice)
                {
                    moveLeft();
                }
            }
            else if (loop)
            {
                currentCol = choices[currentRow].Length - 1;
                if (choices[currentRow][currentCol] == BHMenuList.EmptyChoice)
                {
                    moveLeft();
                }
                else
                {
                    currentChoice = choices[currentRow][currentCol];
                }
            }
            else
            {
                currentChoice = choices[currentRow][currentCol];
            }
        }

        /// <summary>
        /// Same rules as moveDown, along the current row; wrapping goes to column 0.
        /// </summary>
        public void moveRight()
        {
            if (currentCol + 1 < choices[currentRow].Length)
            {
                currentCol++;
                if (choices[currentRow][currentCol] == BHMenuList.EmptyChoice)
                {
                    moveRight();
                }
            }
            else if (loop)
            {
                currentCol = 0;
                if (choices[currentRow][currentCol] == BHMenuList.EmptyChoice)
                {
                    moveRight();
                }
                else
                {
                    currentChoice = choices[currentRow][currentCol];
                }
            }
            else
            {
                currentChoice = choices[currentRow][currentCol];
            }
        }
    }
}
