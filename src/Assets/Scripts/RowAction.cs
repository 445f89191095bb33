/*
 * A serializable line index and color pair that Lattice uses to fill grid cells.
 */
using UnityEngine;

[System.Serializable]
public class RowAction
{
	public int rowIndex;
	public int colorIndex;
}
