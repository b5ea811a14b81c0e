/*
 * Keeps a fixed table of localized status strings for each game location and sends one of them to
 * the PlayStation Network presence service through the Sony.NP toolkit. A single lazily created
 * instance, reached through Instance, builds the table once in its private constructor, and no
 * other code in the class writes to it. showPresence looks up the entry for a key and fills a
 * request with one localized status per language, plus a default status in the requested language.
 * It hands the request to Sony.NP.Presence.SetPresence and only logs the returned request id.
 * Toolkit exceptions are caught and logged, so callers receive no error signal.
 */
using Sony.NP;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton: the only constructor is private, so the Instance property is the sole way to obtain
/// an object.
/// </summary>
public class PresencePS4
{
    //--------------------------------------------------
    private static PresencePS4 instance;

    /// <summary>
    /// Maps a location key to its translations. Every list built below has six entries in the order
    /// eng, rus, ita, ger, fre, spa, and showPresence uses the matched list's length to size its
    /// status array.
    /// </summary>
    private Dictionary<string, List<PresenceInfo>> _listPresence;

    //--------------------------------------------------
    private PresencePS4()
    {
        // Logged once, when the singleton is first built.
        Debug.Log("Start");
        // Dictionary.Add throws ArgumentException for a key already present, so if two of the
        // Presence constants used below held the same string, construction would fail.
        _listPresence = new Dictionary<string, List<PresenceInfo>>();

        // This entry uses the same untranslated text for all six languages, while the later
        // entries carry per-language wording.
        _listPresence.Add(Presence.START, new List<PresenceInfo>() {
            new PresenceInfo{ lan = "eng", status = "Haimrik" },
            new PresenceInfo{ lan = "rus", status = "Haimrik" },
            new PresenceInfo{ lan = "ita", status = "Haimrik" },
            new PresenceInfo{ lan = "ger", status = "Haimrik" },
            new PresenceInfo{ lan = "fre", status = "Haimrik" },
            new PresenceInfo{ lan = "spa", status = "Haimrik" }
        });

        _listPresence.Add(Presence.DREAM, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Haimrik's dream" },
            new PresenceInfo { lan = "rus", status = "Сон Хаймрика" },
            new PresenceInfo { lan = "ita", status = "Il fabbro" },
            new PresenceInfo { lan = "ger", status = "Schmied" },
            new PresenceInfo { lan = "fre", status = "Le rêve d'Haimrik" },
            new PresenceInfo { lan = "spa", status = "El sueño de Haimrik" }
        });

        _listPresence.Add(Presence.SINISA, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Exploring Sinisa" },
            new PresenceInfo { lan = "rus", status = "Город Синиза" },
            new PresenceInfo { lan = "ita", status = "Esplorare Sinisa" },
            new PresenceInfo { lan = "ger", status = "Erkundet Sinisa" },
            new PresenceInfo { lan = "fre", status = "Explore Sinisa" },
            new PresenceInfo { lan = "spa", status = "Explorando Sinisa" }
        });

        _listPresence.Add(Presence.MURDOCK, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Murdock's world" },
            new PresenceInfo { lan = "rus", status = "Мир Мурдока" },
            new PresenceInfo { lan = "ita", status = "Il mondo di Murdock" },
            new PresenceInfo { lan = "ger", status = "Murdocks Welt" },
            new PresenceInfo { lan = "fre", status = "Le monde de Murdock" },
            new PresenceInfo { lan = "spa", status = "El mundo de Murdock" }
        });

        _listPresence.Add(Presence.PETSTORE, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Pet store" },
            new PresenceInfo { lan = "rus", status = "Товары для животных" },
            new PresenceInfo { lan = "ita", status = "Negozio di animali" },
            new PresenceInfo { lan = "ger", status = "Tiergeschäft" },
            new PresenceInfo { lan = "fre", status = "Boutique animalière" },
            new PresenceInfo { lan = "spa", status = "La tienda de mascotas" },
        });

        _listPresence.Add(Presence.BLACKSMITH, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Blacksmith" },
            new PresenceInfo { lan = "rus", status = "Кузнец" },
            new PresenceInfo { lan = "ita", status = "Il fabbro" },
            new PresenceInfo { lan = "ger", status = "Schmied" },
            new PresenceInfo { lan = "fre", status = "Forgeron" },
            new PresenceInfo { lan = "spa", status = "La herrería" }
        });

        _listPresence.Add(Presence.JELENA, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Jelena's brewery" },
            new PresenceInfo { lan = "rus", status = "Заведение Елены" },
            new PresenceInfo { lan = "ita", status = "Il birrificio di Jelena" },
            new PresenceInfo { lan = "ger", status = "Jelenas Brauerei" },
            new PresenceInfo { lan = "fre", status = "Brasserie de Jelena" },
            new PresenceInfo { lan = "spa", status = "La cervecería de Jelena" }
        });

        _listPresence.Add(Presence.SINISA_UNDER, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Sinisa underground" },
            new PresenceInfo { lan = "rus", status = "Подземелья Синизы" },
            new PresenceInfo { lan = "ita", status = "Il sottosuolo di Sinisa" },
            new PresenceInfo { lan = "ger", status = "Sinisas Untergrund" },
            new PresenceInfo { lan = "fre", status = "Souterrains de Sinisa" },
            new PresenceInfo { lan = "spa", status = "Bajo tierra en Sinisa" }
        });

        _listPresence.Add(Presence.ALGERNON, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Algernon's world" },
            new PresenceInfo { lan = "rus", status = "Мир Алжернона" },
            new PresenceInfo { lan = "ita", status = "Il mondo di Algernon" },
            new PresenceInfo { lan = "ger", status = "Algernons Welt" },
            new PresenceInfo { lan = "fre", status = "Le monde d'Algernon" },
            new PresenceInfo { lan = "spa", status = "El mundo de Algernon" }
        });

        _listPresence.Add(Presence.SINISA_NIGHT, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Sinisa at night" },
            new PresenceInfo { lan = "rus", status = "Синиза ночью" },
            new PresenceInfo { lan = "ita", status = "Sinisa in notturna" },
            new PresenceInfo { lan = "ger", status = "Sinisa bei Nacht" },
            new PresenceInfo { lan = "fre", status = "Sinisa nocturne" },
            new PresenceInfo { lan = "spa", status = "Sinisa de noche" }
        });

        _listPresence.Add(Presence.TUNNELS, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "The Twisted Tunnels" },
            new PresenceInfo { lan = "rus", status = "Извилистые туннели" },
            new PresenceInfo { lan = "ita", status = "Le Gallerie Tortuose" },
            new PresenceInfo { lan = "ger", status = "Die Verschlungenen Tunnel" },
            new PresenceInfo { lan = "fre", status = "Les Tunnels tortueux" },
            new PresenceInfo { lan = "spa", status = "Los túneles torcidos" }
        });

        _listPresence.Add(Presence.HOBGOBLIN, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Hobgoblin's world" },
            new PresenceInfo { lan = "rus", status = "Мир хобгоблина" },
            new PresenceInfo { lan = "ita", status = "Il mondo del folletto" },
            new PresenceInfo { lan = "ger", status = "Die Welt der Hobgoblins" },
            new PresenceInfo { lan = "fre", status = "Le monde du hobgobelin" },
            new PresenceInfo { lan = "spa", status = "El mundo de los Hobgoblins" }
        });

        _listPresence.Add(Presence.JESTER, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Saving the Jester" },
            new PresenceInfo { lan = "rus", status = "Спасение шута" },
            new PresenceInfo { lan = "ita", status = "Salvare il giullare" },
            new PresenceInfo { lan = "ger", status = "Rettung des Hofnarren" },
            new PresenceInfo { lan = "fre", status = "Sauve le Fou" },
            new PresenceInfo { lan = "spa", status = "Salvando al Bufón" }
        });

        _listPresence.Add(Presence.TILTON, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Exploring Tilton" },
            new PresenceInfo { lan = "rus", status = "Город Тилтон" },
            new PresenceInfo { lan = "ita", status = "Esplorare Tilton" },
            new PresenceInfo { lan = "ger", status = "Erkundet Tilton" },
            new PresenceInfo { lan = "fre", status = "Explore Tilton" },
            new PresenceInfo { lan = "spa", status = "Explorando Tilton" }
        });

        _listPresence.Add(Presence.ALGERNON_RUNNER, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Algernon's mad world" },
            new PresenceInfo { lan = "rus", status = "Безумный мир Алжернона" },
            new PresenceInfo { lan = "ita", status = "Il folle mondo di Algernon" },
            new PresenceInfo { lan = "ger", status = "Algernons verrückte Welt" },
            new PresenceInfo { lan = "fre", status = "Le monde dément d'Algernon" },
            new PresenceInfo { lan = "spa", status = "El mundo enojado de Algernon" }
        });

        _listPresence.Add(Presence.SHOE, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Shoe store" },
            new PresenceInfo { lan = "rus", status = "Лавка сапожника" },
            new PresenceInfo { lan = "ita", status = "Negozio di scarpe" },
            new PresenceInfo { lan = "ger", status = "Schuhladen" },
            new PresenceInfo { lan = "fre", status = "Cordonnerie" },
            new PresenceInfo { lan = "spa", status = "La zapatería" }
        });

        _listPresence.Add(Presence.JEWELRY, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Jewelry store" },
            new PresenceInfo { lan = "rus", status = "Лавка ювелира" },
            new PresenceInfo { lan = "ita", status = "Gioielleria" },
            new PresenceInfo { lan = "ger", status = "Juwelier" },
            new PresenceInfo { lan = "fre", status = "Bijouterie" },
            new PresenceInfo { lan = "spa", status = "La joyería" }
        });

        _listPresence.Add(Presence.TAILOR, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Tailor shop" },
            new PresenceInfo { lan = "rus", status = "Лавка портного" },
            new PresenceInfo { lan = "ita", status = "Sartoria" },
            new PresenceInfo { lan = "ger", status = "Schneider" },
            new PresenceInfo { lan = "fre", status = "Atelier de couture" },
            new PresenceInfo { lan = "spa", status = "La tienda de ropa" }
        });

        _listPresence.Add(Presence.TILTON_CASTLE, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Inside Tilton's castle" },
            new PresenceInfo { lan = "rus", status = "В Тилтонском замке" },
            new PresenceInfo { lan = "ita", status = "Nel castello di Tilton" },
            new PresenceInfo { lan = "ger", status = "In der Burg von Tilton" },
            new PresenceInfo { lan = "fre", status = "Dans le château de Tilton" },
            new PresenceInfo { lan = "spa", status = "El interior del castillo de Tilton" }
        });

        _listPresence.Add(Presence.WITTER_BOSS, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Witter's world" },
            new PresenceInfo { lan = "rus", status = "Мир Виттера" },
            new PresenceInfo { lan = "ita", status = "Il mondo di Witter" },
            new PresenceInfo { lan = "ger", status = "Witters Welt" },
            new PresenceInfo { lan = "fre", status = "Le monde de Witter" },
            new PresenceInfo { lan = "spa", status = "El mundo de Witter" }
        });

        _listPresence.Add(Presence.WITTER_FLASHBACK, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Witter's flashback" },
            new PresenceInfo { lan = "rus", status = "Воспоминания Виттера" },
            new PresenceInfo { lan = "ita", status = "I ricordi di Witter" },
            new PresenceInfo { lan = "ger", status = "Witters Erinnerung" },
            new PresenceInfo { lan = "fre", status = "Flashback de Witter" },
            new PresenceInfo { lan = "spa", status = "La retrospección de Witter" }
        });

        _listPresence.Add(Presence.ESCAPE, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Witter and Maryam's escape" },
            new PresenceInfo { lan = "rus", status = "Бегство Виттера и Мариам" },
            new PresenceInfo { lan = "ita", status = "La fuga di Witter e Maryam" },
            new PresenceInfo { lan = "ger", status = "Witters und Maryams Flucht" },
            new PresenceInfo { lan = "fre", status = "L'évasion de Witter et Maryam" },
            new PresenceInfo { lan = "spa", status = "El escape de Witter y Maryam" }
        });

        _listPresence.Add(Presence.SHERYA, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "The Siege of Sherya" },
            new PresenceInfo { lan = "rus", status = "Осада Шерии" },
            new PresenceInfo { lan = "ita", status = "L'assedio di Sherya" },
            new PresenceInfo { lan = "ger", status = "Die Belagerung Sheryans" },
            new PresenceInfo { lan = "fre", status = "Le siège de Sherya" },
            new PresenceInfo { lan = "spa", status = "El asedio de Sherya" }
        });

        _listPresence.Add(Presence.KING_QUARTER, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "King's quarters" },
            new PresenceInfo { lan = "rus", status = "Покои короля" },
            new PresenceInfo { lan = "ita", status = "Gli alloggi del re" },
            new PresenceInfo { lan = "ger", status = "Die Gemächer des Königs" },
            new PresenceInfo { lan = "fre", status = "Les quartiers du roi" },
            new PresenceInfo { lan = "spa", status = "Los aposentos del rey" }
        });

        _listPresence.Add(Presence.FINAL, new List<PresenceInfo>() {
            new PresenceInfo { lan = "eng", status = "Final showdown" },
            new PresenceInfo { lan = "rus", status = "Последняя битва" },
            new PresenceInfo { lan = "ita", status = "Scontro finale" },
            new PresenceInfo { lan = "ger", status = "Finaler Showdown" },
            new PresenceInfo { lan = "fre", status = "Confrontation finale" },
            new PresenceInfo { lan = "spa", status = "El enfrentamiento final" }
        });
    }

    //-- PROPERTIES --//
    public static PresencePS4 Instance
    {
        // The instance is created on the first read and reused after that, so the table is built
        // when it is first needed, not at program start.
        get
        {
            if (instance == null)
            {
                // If the constructor throws, instance stays null and the next read of Instance
                // tries again.
                instance = new PresencePS4();
            }
            return instance;
        }
    }

    //--------------------------------------------------
    public void showPresence(string key, string lan, int userId)
    {
        // Only NpToolkitException is caught. Any other exception propagates to the caller, for
        // example the ArgumentNullException that ContainsKey throws when key is null.
        try
        {
            // A new request is built on every call, and nothing from an earlier call is reused.
            Sony.NP.Presence.SetPresenceRequest request = new Sony.NP.Presence.SetPresenceRequest();
            // The int is cast unchanged to the toolkit's user id type.
            request.UserId = (UserServiceUserId)userId;

            // The array has one slot per language of the matched area, each written below. If
            // key is not in the table, the array is empty.
            Sony.NP.Presence.LocalizedGameStatus[] status = new Sony.NP.Presence.LocalizedGameStatus[_listPresence.ContainsKey(key) ? _listPresence[key].Count : 0];

            // Walks the whole table instead of indexing it, logging each key on the way, so each
            // call writes one log line per table entry. Only the entry whose key equals key by
            // string equality fills the array.
            foreach (KeyValuePair<string, List<PresenceInfo>> entry in _listPresence)
            {
                Debug.Log("Presense Key: " + entry.Key);
                if (entry.Key == key)
                {
                    // i is the slot index and follows list order, so slots match the constructor's
                    // order. For Presence.SINISA with lan "fre", slot 4 gets "fre" and "Explore
                    // Sinisa", and DefaultGameStatus is also set to "Explore Sinisa".
                    int i = 0;
                    foreach(PresenceInfo info in entry.Value)
                    {
                        // The comparison is exact and case-sensitive against the three-letter
                        // codes in the table. A code that matches no entry, such as "en" or "ENG",
                        // leaves DefaultGameStatus unset while the localized slots are still
                        // filled.
                        if(info.lan == lan)
                        {
                            Debug.Log("Presense Info -> Lan: " + info.lan + " - Status: " + info.status);
                            // The loop does not stop at the first match, so if a list held the
                            // same language twice, the later entry's text would become the
                            // default.
                            request.DefaultGameStatus = info.status;
                        }

                        // Every language of the entry is written, not just the requested one, so
                        // the array carries all six translations whatever lan is. The code string
                        // is turned into a LanguageCode by an explicit conversion.
                        status[i].LanguageCode = (LanguageCode)info.lan;
                        status[i].GameStatus = info.status;
                        i++;
                    }    
                }
            }

            // The array, one written slot per language of the area, is attached to the request.
            request.LocalizedGameStatuses = status;

            EmptyResponse response = new EmptyResponse();
            // The request and a fresh EmptyResponse are passed to the toolkit. The returned int is
            // only logged, and this method does not read the response object again.
            int requestId = Sony.NP.Presence.SetPresence(request, response);

            // This log line is the only trace in this class of the submitted request.
            Debug.Log("SetPresence Async : Request Id = " + requestId);
        }
        catch (NpToolkitException e)
        {
            // The toolkit's ExtendedMessage is logged as an error and the method returns normally,
            // so the caller cannot tell that presence was not set.
            Debug.LogError("Exception : " + e.ExtendedMessage);
        }
    }

    //--------------------------------------------------
    private struct PresenceInfo
    {
        /// <summary>
        /// Three-letter language code that showPresence compares with its lan argument and converts
        /// to LanguageCode for each slot.
        /// </summary>
        public string lan;
        /// <summary>
        /// Text sent to the service: it fills the localized game status for its language and, when
        /// its language matches the requested one, also becomes the default status.
        /// </summary>
        public string status;
    }
}
