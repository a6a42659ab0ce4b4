/*
 * Holds one dialog message: an id, output type, title and contents.
 */
using UnityEngine;

[System.Serializable]
public class DialogMessage {
    public int id;
    public int outputtype;
    public string title;
    public string contents;
}
