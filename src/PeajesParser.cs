/*
 * Turns each '*'-separated record of tagsDB into an SQL INSERT for the peaje_tag table and logs
 * all of them together on Start.
 */
using UnityEngine;

public class PeajesParser : MonoBehaviour
{
    public TextAsset peajesId;
    public TextAsset peajesName;
    public TextAsset tagsDB;
    string[] tagId;
    string[] tagName;
    // Use this for initialization
    void Start()
    {
       
        
        string value= string.Empty;
        string[] tagRecords = tagsDB.ToString().Split('*');
        // The last split element is skipped; for text ending in '*', that is the empty piece after
        // the final separator. Each record needs at least five '+' fields, and field 0 is ignored.
        for (int i = 0; i < tagRecords.Length-1; i++)
        {
            
            value += "INSERT INTO `peaje_tag` (`id`, `nombre`, `latitud`, `longitud`, `kilometros`, `tipo_peaje`, `comentarios`) VALUES (NULL, '" + Escape(tagRecords[i].Split('+')[1]) + "', '" + Escape(tagRecords[i].Split('+')[2]) + "', '" + Escape(tagRecords[i].Split('+')[3]) + "', '0', '0', '" + Escape(tagRecords[i].Split('+')[4]) + "');\n";


        }
        Debug.Log(value);



    }

    /// <summary>
    /// Makes text fit inside a single-quoted SQL literal, so a'b becomes a''b.
    /// </summary>
    static string Escape(string text)
    {
        return text.Replace("\\", "\\\\").Replace("'", "''");
    }
}
