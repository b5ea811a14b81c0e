using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Clase: CategoryControl
    /// Descripcion: Almacena informacion de las posibles categorias de el input y realiza acciones de detección de controles por medio de dicha categoria.
    /// Notas: Notese que al final de la calse esta la enumeracion Category la cual tiene cada uno de los identificadores por categoria de la mejor forma de trabajar por medio de esta enum es actualizar la categoria del control de la siguiente forma:
    /// --------------------------
    /// controlTest = new Control();
    /// controlTest.setCategory(CategoryControl.Category.Inventory);
    /// -------------------------
    /// Ahora si por ejemplo se quiere detectar un axis en especifico en una categoria en especifico se debe validar la categoria antes de utilizarla.
    /// Ejemplo:
    /// --------------------------
    /// if (controlTest.currentCategory == CategoryControl.Category.Inventory) {
    ///     controlTest.detectAxis(25, true);
    /// }
    /// --------------------------
    /// Vease que la sobrecarga tiene un parametro extra que indica si se invierten los valores de axis.
    /// Otra sobrecarga es la detección de fuente de Axis, normalmente axis devuelve -1 a 1, con la raw es 0 a 1.
    /// Ejemplo:
    /// --------------------------
    /// if (control.XAxis != 0) {
    ///    transform.Translate(ControlTest.detectAxisRaw(25, true) * Time.deltaTime * distanceTravel, 0, 0);
    /// }
    /// --------------------------
    /// Se agrego un detector de boton lo mas posible compatible:
    /// Ejemplo:
    /// --------------------------
    ///  control.detectButtonDown(18, controlInfo => {
    ///        Debug.Log("<color=lime>Se presiono un button Down: " + controlInfo + "</color>");
    ///
    ///    });
    /// ---------------------------
    /// Esta sobrecarga acepta un delegado(función) por medio del cual se puede responder al presionar un del boton,
    /// Nota: Si importa mucho el orden de filas en el identificador de la acción, pues puedo haber dos del mismo identificador en diferente fila y si se mueve algo es perdido. 
    /// </summary>
    public class CategoryControl
    {
        /// <summary>
        /// Lazily created process-wide instance. currentCategory lives here, so every Control
        /// shares one active category.
        /// </summary>
        private static CategoryControl instance;
        public Category currentCategory;
        /// <summary>
        /// The names must match the Rewired action category names exactly, because Control looks
        /// categories up by ToString().
        /// </summary>
        public enum Category
        {
            Default,
            Menu,
            Inventory,
            Quest,
        };

        private CategoryControl() { }

        public static CategoryControl Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CategoryControl();
                }
                return instance;
            }
        }

    }
}
