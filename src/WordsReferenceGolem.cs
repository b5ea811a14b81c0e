/*
 * Groups Word references for golem-related words into four inspector arrays.
 */
using UnityEngine;
using LorriFen.Galdano;
public class WordsReferenceGolem : MonoBehaviour {
    public Word[] rockWords;
    public Word[] earthquakeWords;
    public Word[] batteringWords;
    public Word[] armor;
}
