/*
 * Builds the graph that the auto-battle search runs on. Each Vertex holds a block, its grid
 * coordinate, a weight and the neighbours it can link to on the hex grid. The weight is 1 for a
 * normal block; a special block takes its Special_Block_Weight entry, or 2 if it has none.
 * VertexArea holds an ordered list of vertices with two scores: AreaScore, used to rank areas, and
 * PathWeight, used to compare chains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Vertex
/// </summary>
class Vertex
{
	public Block block;
	public float weight;
	public Vector2 coordinate;
	public List<Vertex> AdjList;

	public Vertex(Block targetBlock, Vector2 coordinate)
	{
		this.block = targetBlock;
		this.weight = getWeight(targetBlock);
		this.coordinate = coordinate;
		this.AdjList = new List<Vertex>();
	}

	/// <summary>
	/// Columns are offset. For even x, the left and right neighbours are at rows y and y+1; for odd
	/// x, they are at rows y-1 and y. For example, (2,3) links to (1,3), (1,4), (2,2), (2,4), (3,3)
	/// and (3,4), while (3,3) links to (2,2), (2,3), (3,2), (3,4), (4,2) and (4,3).
	/// </summary>
	public void createAdj(Block[,] blockTable,Dictionary<Block,Vertex> adjacencyDict)
	{
		Vector2 aVertex = Vector2.zero;
		//Left adjacency
		aVertex.x = this.coordinate.x - 1;
		aVertex.y = this.coordinate.x % 2 == 0 ? this.coordinate.y : this.coordinate.y - 1;

		if(aVertex.x >= 0 && aVertex.y >= 0){
			Block key = blockTable[(int)aVertex.x, (int)aVertex.y];
			// A neighbour is linked only if the two blocks can connect and the neighbour has a
			// Vertex, so null blocks and blocks left out of adjacencyDict are skipped.
			if (canContected (block, key) && adjacencyDict.ContainsKey (key)) {
				var d = adjacencyDict [key];
				AdjList.Add (d);
			}
		}

		//Left-bottom adjacency
		aVertex.x = this.coordinate.x - 1;
		aVertex.y = this.coordinate.x % 2 == 0 ? this.coordinate.y + 1 : this.coordinate.y;

		if(aVertex.x >= 0 && aVertex.y < blockTable.GetLength(1)){
			Block key = blockTable [(int)aVertex.x, (int)aVertex.y];
			if (canContected (block, key) && adjacencyDict.ContainsKey (key)) {
				var d = adjacencyDict [key];
				AdjList.Add (d);
			}
		}

		//Up adjacency
		aVertex.x = this.coordinate.x;
		aVertex.y = this.coordinate.y - 1;

		if(aVertex.y >= 0){
			Block key = blockTable[(int)aVertex.x, (int)aVertex.y];
			if (canContected (block, key) && adjacencyDict.ContainsKey (key)) {
				var d = adjacencyDict [key];
				AdjList.Add (d);
			}
		}

		//Down adjacency
		aVertex.x = this.coordinate.x;
		aVertex.y = this.coordinate.y + 1;

		if(aVertex.y < blockTable.GetLength(1)){
			Block key = blockTable[(int)aVertex.x, (int)aVertex.y];
			if (canContected (block, key) && adjacencyDict.ContainsKey (key)) {
				var d = adjacencyDict [key];

				AdjList.Add (d);
			}
		}

		//Right adjacency
		aVertex.x = this.coordinate.x + 1;
		aVertex.y = this.coordinate.x % 2 == 0 ? this.coordinate.y : this.coordinate.y - 1;

		if ( aVertex.x < blockTable.GetLength ( 0 ) && aVertex.y >= 0 ) {
			Block key = blockTable[(int)aVertex.x, (int)aVertex.y];
			if (canContected (block, key) && adjacencyDict.ContainsKey (key)) {
				var d = adjacencyDict [key];
				AdjList.Add (d);
			}
		}

		//Right-bottom adjacency
		aVertex.x = this.coordinate.x + 1;
		aVertex.y = this.coordinate.x % 2 == 0 ? this.coordinate.y + 1 : this.coordinate.y;

		if (aVertex.x < blockTable.GetLength(0) && aVertex.y < blockTable.GetLength(1))
		{
			Block key = blockTable[(int)aVertex.x, (int)aVertex.y];
			if (canContected (block, key) && adjacencyDict.ContainsKey (key)) {
				var d = adjacencyDict [key];
				AdjList.Add (d);
			}
		}
	}

	protected float getWeight(Block newBlock)
	{
		float weight = 1;
		if (newBlock != null && newBlock.isSpecialBlock ()) {
			BlockType type = (BlockType)newBlock._type;
			if (AutoBattleMachine.Special_Block_Weight.ContainsKey (type))
				weight = AutoBattleMachine.Special_Block_Weight [type];
			else
				weight = 2;
		}
		return weight;
	}
	/// <summary>
	/// Two blocks connect when their _type is equal or when exactly one of them is special; two
	/// different colours, or two different special types, never connect. The rule is symmetric, so
	/// links are mutual.
	/// </summary>
	protected bool canContected(Block targetBlock,Block tempBlobk)
	{
		if(tempBlobk != null && targetBlock != null) {
			if (tempBlobk._type == targetBlock._type) {
				return true;
			} else if (tempBlobk.isSpecialBlock () && !targetBlock.isSpecialBlock ()) {
				return true;
			} else if (targetBlock.isSpecialBlock () && !tempBlobk.isSpecialBlock ()) {
				return true;
			} else if (targetBlock.isSpecialBlock () && tempBlobk.isSpecialBlock () && tempBlobk._type == targetBlock._type) {
				return true;
			}
        }
		return false;
	}
	#region Debug.Log
	public override string ToString()
	{
		return "[" + this.coordinate.x.ToString("N0") + ", " + this.coordinate.y.ToString("N0") + "]" ;
	}
	#endregion
}

class VertexArea
{
	#region Property
	/// <summary>
	/// The ADJ_list.
	/// </summary>
	protected List<Vertex> adj_list;
	public List<Vertex> ADJ_list {
		get { return adj_list; }
	}

	/// <summary>
	/// The area score (AreaScore).
	/// </summary>
	protected float areaScore;
	public float AreaScore {
		get { return areaScore; }
	}

	protected float pathWeight;
	public float PathWeight {
		get { return pathWeight; }
	}
	#endregion 

	public VertexArea()
	{
		adj_list = new List<Vertex>();
		this.areaScore = 0;
	}

	/// <summary>
	/// Keeps the given list itself, so later changes to that list change this area. The Stack
	/// overloads copy the stack and reverse it, so the list runs from the bottom of the stack,
	/// which is the path's start, to its top.
	/// </summary>
	public VertexArea(List<Vertex> adj_list)
	{
		this.adj_list = adj_list;
		calculateScore ();
	}

	public VertexArea(Stack<Vertex> adj_list)
	{
		this.adj_list = adj_list.ToList ();
		this.adj_list.Reverse ();

		calculateScore ();
	}

	public void importVertexs(List<Vertex> adj_list)
	{
		this.adj_list = adj_list;
		calculateScore ();
	}

	public void importVertexs(Stack<Vertex> adj_list)
	{
		this.adj_list = adj_list.ToList ();
		this.adj_list.Reverse ();
		calculateScore ();
	}

	/// <summary>
	/// For example, two normal blocks with 3 and 4 neighbours plus a special of weight 5 give
	/// AreaScore 3+4+5=12 and PathWeight 1+1+5=7. AreaScore favours well-linked tiles, while
	/// PathWeight counts chain length.
	/// </summary>
	protected void calculateScore()
	{
		this.areaScore = 0;
		this.pathWeight = 0;

		foreach (var item in adj_list) {
			if (item.block.isSpecialBlock ()) {
				this.areaScore += item.weight;
				this.pathWeight += item.weight;
			} else {
				this.areaScore += item.AdjList.Count;
				this.pathWeight += 1;
			}
		}
	}
	/// <summary>
	/// Both comparison operators use PathWeight only and ignore AreaScore.
	/// </summary>
	public static bool operator >(VertexArea a,VertexArea b)
	{
		return a.PathWeight > b.PathWeight;
	}

	public static bool operator <(VertexArea a,VertexArea b)
	{
		return a.PathWeight < b.PathWeight;
	}

	/// <summary>
	/// Returns b when the two weights are equal.
	/// </summary>
	public static VertexArea Max(VertexArea a,VertexArea b)
	{
		return (a > b)?a:b;
	}

	public bool contains(Vertex a)
	{
		return this.adj_list.Contains (a);
	}

	public override string ToString()
	{
		return "[" + adj_list.Count + "] " + ((adj_list.Count > 0) ? adj_list[0].coordinate.ToString():"") + " - Weight:" + areaScore;
	}
}
