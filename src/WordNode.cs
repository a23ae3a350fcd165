/*
 * Trie keyed by character codes that finds whether a stored word starts at a given position in a
 * text, skipping characters chosen by a caller-supplied test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// WordNode
internal class WordNode
{
    private Dictionary<int, WordNode> node;
    private byte isEnd;

    public WordNode()
    {
        node = new Dictionary<int, WordNode>();
    }
    
    /// <summary>
    /// Adds one character per level and marks the node of the last character as an end; an empty
    /// string adds nothing.
    /// </summary>
    public void Add(string word)
    {
        if (word.Length > 0)
        {
            int character = word[0];

            if (!node.ContainsKey(character))
            {
                node.Add(character, new WordNode());
            }
            
            WordNode currentNode = node[character];
            
            if (word.Length > 1)
            {
                currentNode.Add(word.Substring(1));
            }
            else
            {
                currentNode.isEnd = 1;
            }
        }
    }

    /// <summary>
    /// Returns the index of the character that completes the shortest stored word, or -1.
    /// Characters the test accepts are skipped, even before the first letter: with "ab" stored and
    /// '*' accepted, "a*b" from 0 returns 2.
    /// </summary>
    public int checkAndGetEndIndex(string sourceDBCText, int cursor, Func<char, bool> checkSpecialSym)
    {
        for(int i = cursor; i< sourceDBCText.Length; i++){
            if( checkSpecialSym == null || !checkSpecialSym(sourceDBCText[i])){
                break;
            }
            cursor ++;
        }
        if(cursor >= sourceDBCText.Length){
            return -1;
        }
        int character = sourceDBCText[cursor];
        if (node.ContainsKey(character))
        {
            // Returns at the first end node reached, so a stored prefix wins over a longer stored
            // word.
            return node[character].isEnd == 1 ? cursor : node[character].checkAndGetEndIndex(sourceDBCText, cursor + 1, checkSpecialSym);
        }
        return -1;
    }
}
