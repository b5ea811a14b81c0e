/*
 * Fills five intro text meshes with the story paragraphs in one of six languages. The language
 * comes from the GameController when one exists, mapped case by case onto this component's own
 * enum; otherwise the value set in the inspector stays. A second switch then writes the matching
 * five paragraphs, one per mesh in order. The text is assigned once in Start, so a language change
 * made later is not reflected.
 */
using UnityEngine;



namespace LorriFen.Galdano
{
	public class LanguageIntro : MonoBehaviour
	{
		/// <summary>
		/// Only eng is given a value; the rest follow as 1 to 5 in declaration order. Unity stores
		/// enum fields by number, so reordering members changes which language saved inspector
		/// values select.
		/// </summary>
		public enum Language
		{
			eng = 0,
			spa,
			rus,
			ita,
			fre,
			ger
		};

		/// <summary>
		/// Doubles as the fallback: it is left untouched when there is no GameController or when
		/// its language matches none of the six cases.
		/// </summary>
		public Language language;

		/// <summary>
		/// Paragraphs one to five go to text1 to text5 respectively; every mesh must be assigned,
		/// since each case writes all five.
		/// </summary>
		public TextMesh text1;
		public TextMesh text2;
		public TextMesh text3;
		public TextMesh text4;
		public TextMesh text5;
    
    void Start()
    {
      Debug.Log("LanguageIntro GameController.instance: " + GameController.instance);
      if(GameController.instance != null)
      {
        // The two enums are matched by name, not cast, so their numeric values need not agree.
        switch (GameController.instance.currentLanguage) 
        {
          case GameController.LanguageGame.eng:
            language = Language.eng;
            break;
          case GameController.LanguageGame.rus:
            language = Language.rus;
            break;
          case GameController.LanguageGame.spa:
            language = Language.spa;
            break;
          case GameController.LanguageGame.ita:
            language = Language.ita;
            break;
          case GameController.LanguageGame.fre:
            language = Language.fre;
            break;
          case GameController.LanguageGame.ger:
            language = Language.ger;
            break;
        }
      }

      // TextMesh does not wrap text, so every paragraph carries its own \n breaks; editing a
      // translation means placing those breaks by hand to fit the panel.
      switch (language) 
      {
      // No default case: a value outside the six leaves the meshes with whatever text they had in
      // the scene.
      case Language.eng:
        // A trailing \n, as on text4 and text5 here, leaves an empty last line in the mesh.
        text1.text = "A long time ago, the four kingdoms of Estria were \nlocked in constant war. After many years of fighting, \na new dark enemy arrived from beyond the ocean shores. \nThey ravaged the weakened lands.";

        text2.text = "When all hope was lost, the young King Udolf and \nhis men discovered an ancient power high in the mountains. \nWith it, he vanquished the invaders and united the \nkingdoms under his banner.";

        text3.text = "The limitless source of magic was wielded only by \nthe new kingdom’s most skilled men and women. \nThey were called The Word Warriors.";
        
        text4.text = "As the new kingdom brought prosperity to some regions, \nothers would fall into oblivion. \n";
        
        text5.text = "In one of those poor towns lives a young boy. His story,\n is yet to be written, and his name would never be forgotten...\n";
        break;

      case Language.rus:
        // Built from constant pieces joined with +, which gives the same text as one literal and
        // keeps each displayed line on its own source line. The mesh's font must contain Cyrillic
        // glyphs for this to show.
        text1.text = ("Давным-давно четыре королевства Эстрии вели \n" +
          "нескончаемую войну. Много лет длилась она, а затем из-за \n" 
          + "океана явился новый враг и принялся \n" 
          + "разорять ослабленные земли.");

        text2.text = ("Когда жители совсем уж было отчаялись, юный король \n" 
          + "Удольф обнаружил высоко в горах источник древней \n"  
          + "силы. С ее помощью он победил захватчиков и \n" 
          + "объединил королевства под своим знаменем.");

        text3.text = ("Бесконечным источником магической силы \n" 
          + "пользовались лишь самые умелые мужчины и \n" +
          "женщины нового королевства - Воины Слов.");
        
        text4.text = ("Одни области нового королевства процветали, \n" +
          "другие же пришли в упадок."); 
        
        text5.text = ("В одном из самых бедных городов живет \n" +
          "паренек. Его история только начинается, а его \n" +
          "имя войдет в историю...");
        break;
          
      case Language.spa:
        // Same five-paragraph layout as English; only the text and the line-break positions
        // differ.
        text1.text = "Hace mucho tiempo, los cuatro reinos de Estria \nestaban en constante guerra. Luego de muchos años de lucha, \nun nuevo enemigo oscuro apareció desde más allá de las costas. \nDevastando las tierras debilitadas.";

        text2.text = "Cuando todo se creía perdido, el joven Rey Udolf \ny sus hombres descubrieron un antiguo poder en lo alto de \nlas montañas. Con él, vencieron a los invasores y unificaron \na los reinos bajo su bandera.";

        text3.text = "Esta fuente ilimitada de magia fue blandida \npor los hombres y mujeres más habilidosos del \nnuevo reino. Los llamaban los Word Warriors.";
        
        text4.text = "Mientras el nuevo reino trajo prosperidad \na algunas regiones, otras cayeron en el olvido.\n";
        
        text5.text = "En uno de esos pobres pueblos vive un \njovencito. Su historia, está por ser escrita, \ny su nombre jamás será olvidado...\n";
        break;
          
      case Language.ita:
        text1.text = "Tanto tempo fa, i quattro regni di Estria erano in \nconflitto perenne. Dopo anni di battaglia, un nuovo e oscuro \nnemico giunse dal mare e devastò le terre indebolite \ndal conflitto.";

        text2.text = "Quando ogni speranza sembrava ormai persa, il \ngiovane Re Udolf e i suoi uomini scoprirono un antico potere \nsulle montagne. Grazie a esso, egli distrusse gli\n invasori e riunì i quattro regni.";

        text3.text = "L'illimitata fonte di magia poteva essere gestita \nsolo dagli uomini e dalle donne più abili del paese, i \ncosiddetti Guerrieri della Parola.";
        
        text4.text = "Il nuovo regno era prospero in alcune zone e \npiù povero in altre.";
        
        text5.text = "In uno di questi villaggi meno fortunati viveva \nun giovane, la cui storia non era ancora stata scritta. Il \nsuo nome non sarebbe stato più dimenticato...";
        break;
            
      case Language.fre:
        text1.text = "Il y a une éternité, les quatre royaumes d'Estria \nse livraient une guerre interminable. Après des années de \ncombats acharnés, de nouveaux ennemis surgirent des ténèbres, \npar-delà l'océan. Déjà rongés par la guerre, les royaumes \nfurent dévastés.";

        text2.text = "Alors que tout espoir était perdu, le jeune roi \nUdolf et ses hommes découvrirent un pouvoir immémorial \nniché à la cime des montagnes. Grâce à lui, Udolf triompha des \nenvahisseurs et rallia les royaumes à sa bannière.";

        text3.text = "Cette source de magie illimitée était réservée aux \nhommes et femmes les plus habiles du royaume. On \nles appelait les Guerriers des Mots.";
        
        text4.text = "Certaines régions du nouveau royaume connurent \nla prospérité ; d'autres sombrèrent dans l'oubli.";
        
        text5.text = "Dans l'un de ces villages démunis vit un jeune garçon. \nSon histoire reste à écrire et son nom ne sera \njamais oublié...";
        break;
            
      case Language.ger:
        // The first German paragraph starts with \n, so it sits one line lower than in the other
        // languages, and every German paragraph ends with \n.
        text1.text = "\nVor langer Zeit führten die vier Königreiche Estrias \neinen unerbittlichen Krieg. Nach vielen Jahren des \nKämpfens erreichte ein neuer, finsterer Feind aus fernen \nLanden ihre Küste. Er verwüstete das geschwächte Land.\n";

        text2.text = "Als alles hoffnungslos schien, entdeckten der junge \nKönig Udolf und seine Männer eine alte Kraft, verborgen \nin den Bergen. Mit ihrer Hilfe besiegte er die Eindringlinge \nund vereinte das Königreich unter seinem Banner.\n";

        // Typographic quotation marks are stored directly in the string, so the font must provide
        // those glyphs.
        text3.text = "Diese grenzenlose Quelle der Magie wurde nur von \nden besten Männern und Frauen des neuen \nKönigreichs eingesetzt. Man nannte sie „Die \nKrieger der Worte“.\n";
        
        text4.text = "Während einige Regionen unter dem neuen Herrscher \naufblühten, gerieten andere in Vergessenheit.\n";
        
        text5.text = "Und in einer dieser armen, vergessenen Städte lebt ein \nJüngling. Seine Geschichte muss erst noch geschrieben\n werden und sein Name wird auf ewig in \nErinnerung bleiben …\n";
        break;
      }
    }
  }
}
