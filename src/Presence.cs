/*
 * Holds the string keys of presence images as public static fields, grouped by blank lines. They
 * are neither const nor readonly, so any code can reassign them at run time.
 */
using UnityEngine;
using LorriFen.Galdano;

public class Presence
{
    //Diccionario de imagenes en PSN
    public static string BOOM = "boom";
    public static string WINTER = "winter";
    public static string DRAGONS = "dragons";
    public static string WARRIOR = "warrior";
    public static string DIPLOMATIC = "diplomatic";
    /// <summary>
    /// The key is the string value, not the field name: START holds "haimrik".
    /// </summary>
    public static string START = "haimrik";

    public static string DREAM = "dream";
    public static string SINISA = "sinisa";
    public static string MURDOCK = "murdock";
    public static string PETSTORE = "petstore";
    public static string BLACKSMITH = "blacksmith";
    public static string JELENA = "jelena";

    /// <summary>
    /// Variants of one key add a suffix to the base string, as in sinisa_underground and
    /// sinisa_night.
    /// </summary>
    public static string SINISA_UNDER = "sinisa_underground";
    public static string ALGERNON = "algernon";

    public static string SINISA_NIGHT = "sinisa_night";
    public static string TUNNELS = "tunnels";
    public static string HOBGOBLIN = "hobgoblin";

    public static string JESTER = "jester";
    public static string TILTON = "tilton";
    public static string ALGERNON_RUNNER = "algernon_runner";

    public static string SHOE = "shoe";
    public static string JEWELRY = "jewelry";
    public static string TAILOR = "tailor";

    public static string TILTON_CASTLE = "tilton_castle";
    public static string WITTER_BOSS = "witter_boss";
    public static string WITTER_FLASHBACK = "witter_flashback";

    public static string ESCAPE = "escape";

    public static string SHERYA = "sherya";
    public static string KING_QUARTER = "king_quarter";

    public static string FINAL = "final";
}
