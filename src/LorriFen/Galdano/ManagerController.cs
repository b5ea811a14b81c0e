using UnityEngine;
using Rewired;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Clase: ManagerController
    /// Descripcion: Controla las entradas del mando o se puede decir que es el input de todos los scripts.
    /// Notas: Para ver mas sobre la detección de input mirar el inicio del documento Control.cs indica como utilizarlo junto que este sistema es a momento de ejecución por lo que no es necesario estar arrastrando script
    /// por los gameObject si simplemente quieres que este funcional en alguno solo debes utilizar el control especificando las categorias de cada detector siendo dichas la siguientes
    /// ----------------------------
    ///         Inventory
    ///         Menu
    ///         Quest
    ///         default 
    /// -----------------------------
    /// Los eventos en el juego que se realizaran con algunos de estas categoria que en alguos caso Quest e Inventory son iguales por lo que tienen alguna similitude unos a otros, sucede lo mismo si cuando una categoria
    /// del Menu es igual a Menu lo cual incluye submenus a fututuro si llego a crear de momento no tengo nada jej es para bastante flexibilidad xD
    /// </summary>
    public class ManagerController : MonoBehaviour
    {
        private static volatile ManagerController _singleton = null;

        private string[] _numberOfController;
        private string[] _tempNumberOfController;
        private Player _player;

        public bool isXbox;
        
        private Control _control;
        private bool _initialized;

        /// <summary>
        /// Looks up the instance in the scene on first access. Extra copies are destroyed
        /// immediately with their whole GameObjects, and the first one found is kept. With none
        /// found it returns null; FindObjectsOfType returns an empty array rather than null, so the
        /// error log is not reached.
        /// </summary>
        public static ManagerController instance
        {
            get
            {
                 if (_singleton == null)
                {
                    ManagerController[] foundManagers = (ManagerController[])GameObject.FindObjectsOfType(typeof(ManagerController));
                    if (foundManagers == null)
                    {
                        Debug.LogError("No se encontro un objeto con el componente ManagerController en la escena.");
                        return null;
                    }
                    if (foundManagers.Length > 1)
                    {
                        //If they're more than one delete the rest
                        for (int tempCont = 1; tempCont < foundManagers.Length; tempCont++)
                        {
                            GameObject.DestroyImmediate(foundManagers[tempCont].gameObject);
                        }
                    }
                    if (foundManagers.Length > 0)
                    {
                        _singleton = foundManagers[0];
                    }
                }
               return _singleton;
            }
        }
        
        /// <summary>
        /// Constructor, nada más.
        /// </summary>
        private ManagerController()
        {
            
        }

        private void init()
        {

        }

        public void selectControlFromPlatform()
        {
            
        }
        
        /// <summary>
        /// Devuelve una nueva instancia de control la cual tendrá la categoria por defecto 
        /// </summary>
        /// <returns>Control</returns>
        public Control getControl()
        {
            return new Control();
        }
        
        void Update()
        {
            
        }
    }
}
