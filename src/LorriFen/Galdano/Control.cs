using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Clase: Control
    /// Descripcion: Informacion de los controles, basado en la accion a la que corresponde
    /// Ejemplo: Si es una accion en la categoria Inventory podrá funcionar en la barra del inverntario pero no en la del menu.
    /// Cada medodo tiene documentacion a seguir(ubicarse en el método para saber y ver el uso) para tener conocimiento de la mejor forma de uso.
    /// </summary>
    public class Control
    {
        public string currentControl
        {
            get
            {
                return _currentControl;
            }
        }
        
        Rewired.Player _inputPLayer;
        bool _assigned;
        CategoryControl.Category _currentCategory;
        /// <summary>
        /// Cached actions of the category; refreshed by setCategory. The detect methods query
        /// Rewired again on every call instead of using this cache.
        /// </summary>
        List<InputAction> _actions;
        List<int> _currentActions;
        /// <summary>
        /// These are static, so the active device choice is shared by every Control instance.
        /// </summary>
        private static bool _isControl;
        private static int _controllerID;
        private static string _currentControl = "Keyboard";
        public static bool iskeyboard = true;

        /// <summary>
        /// Constructo, inicializará cada uno de los elementos necesarios en el juego para detectar comandos.
        /// </summary>
        public Control()
        {
            // Always binds to Rewired player 0. ReInput must already be initialised, or these
            // calls cannot succeed.
            _currentActions = new List<int>();
            _inputPLayer = ReInput.players.GetPlayer(0);
            // _actions is always null at this point, so the list is filled from the category
            // active at construction time.
            if (_actions == null)
            {
                IEnumerable<InputAction> actions  = ReInput.mapping.ActionsInCategory(CategoryControl.Instance.currentCategory.ToString());
                _actions = new List<InputAction>(actions);
            }
            
        }

        /// <summary>
        /// Inicializa los eventos de detección de conexión de inputs.
        /// </summary>
        public static void initEvents()
        {
            // The handlers are anonymous lambdas, so they can never be unsubscribed. Calling this
            // more than once adds duplicate handlers.
            ReInput.ControllerConnectedEvent += (obj) =>
            {
                connect(obj);
            };
            ReInput.ControllerDisconnectedEvent += (obj) =>
            {
                disconnect(obj);
            };
        }
        
        /// <summary>
        /// Controla el evento de la desconexion de un dispositivo
        /// </summary>
        /// <param name="obj">Obj.</param>
        private static void disconnect(ControllerStatusChangedEventArgs obj)
        {
            Debug.Log("obj.controllerId: " + obj.controllerId);
            Debug.Log("_controllerID: " + _controllerID);
            if (obj.controllerId == _controllerID)
            {
                _isControl = false;    
            }
            
            Debug.Log("<color=red>Se desconecto un dispositivo</color>");
        }
        /// <summary>
        /// Controla el evento de la conexion de un dispositivo.
        /// </summary>
        /// <param name="obj">Obj.</param>
        private static void connect(ControllerStatusChangedEventArgs obj)
        {
            Debug.Log("<color=lime>Se conecto un dispositivo</color>");
        }
        
        /// <summary>
        /// Comprueba si el usuario esta listo para detectar cualquiera de los Input configurados en este script.
        /// Si es asi procede a buscar los controles que son un joystick o un teclado y si es asi los asigna handuler mente.
        /// </summary>
        public void checkAssigned()
        {
            if (!ReInput.isReady)
                return;
            ControllerPollingInfo currentInput = ReInput.controllers.polling.PollAllControllersOfTypeForFirstElementDown(ControllerType.Joystick);

            if (currentInput.success)
            {
                if (iskeyboard || !_isControl)
                {
                    _currentControl = currentInput.controllerName;
                    AtlasController.setControl(_currentControl);
                    Debug.Log("Info 1: " + currentInput.controllerName);
                    Debug.Log("_controllerID: " + _controllerID);
                    AssignController(_inputPLayer, currentInput.controllerId, ControllerType.Joystick);
                    // The ID is stored after assignment, so the log above still shows the previous
                    // joystick's ID.
                    _controllerID = currentInput.controllerId;
                    _isControl = true;
                    iskeyboard = false;
                }
            }
            else
            {
                currentInput = ReInput.controllers.polling.PollAllControllersOfTypeForFirstElementDown(ControllerType.Keyboard);
                if (currentInput.success)
                {
                    if (_currentControl != currentInput.controllerName)
                    {
                        _inputPLayer.controllers.RemoveController(_inputPLayer.controllers.GetLastActiveController(ControllerType.Joystick));
                        _currentControl = currentInput.controllerName;
                        AtlasController.setControl(_currentControl);
                        Debug.Log("Info 2: " + currentInput.controllerName);
                        AssignController(_inputPLayer, currentInput.controllerId, ControllerType.Keyboard);
                        iskeyboard = true;
                        _isControl = false;

                        return;
                    }
                    else
                    {
                        return;
                    }
                    
                }
            }
        }
        
        /// <summary>
        /// Procesa la información del controlador del ControllerPollingInfo
        /// </summary>
        /// <param name="info"> Informacion de del input. </param>
        private void processInfo(ControllerPollingInfo info)
        {
            if (info.success && _currentControl != info.controllerName)
            {
                _currentControl = info.controllerName;
                AtlasController.setControl(_currentControl);
                AssignController(_inputPLayer, info.controllerId, info.controllerType);
            }
            return;
        }
        
        /// <summary>
        /// Imprime en consola el nombre de la categoria actual.
        /// </summary>
        public void printCategory()
        {
            Debug.Log("Control.PrintCategory: " + CategoryControl.Instance.currentCategory.ToString());
        }

        /// <summary>
        /// Actualiza la categoria del players es necesario para todas las detecciones que se realzarán posteriormente.
        /// Notas: 
        /// - Al actualizar la categoria se actualiza la lista de categoria para la detección lo cual es muy importante actualizarlo antes de realzar cualquier acción para una categoria en especifico.
        /// </summary>
        /// <param name="category">Indica la categoria que se le asigara al player.</param>
        public void setCategory(CategoryControl.Category category)
        {
            CategoryControl.Instance.currentCategory = category;
            IEnumerable<InputAction> actions = ReInput.mapping.ActionsInCategory(CategoryControl.Instance.currentCategory.ToString());
            _actions = new List<InputAction>(actions);
        }
        
        /// <summary>
        /// Devuelve la todas las acciones en la categoria actual. 
        /// </summary>
        /// <returns>La lista de acciones actuales</returns>
        public List<InputAction> getCategoryActions()
        {
            IEnumerable<InputAction> actions = ReInput.mapping.ActionsInCategory(CategoryControl.Instance.currentCategory.ToString());
            return new List<InputAction>(actions);
        }

        /// <summary>
        /// Controla la detección del mando también puede ser configurado por el ordenador.
        /// </summary>
        /// <param name="player">Player, indica el player actual(hay más de uno, pues en nuestro caso solo importa el id 0), por eso esta clase es solo un ayudante del player nativo de Rewired.</param>
        /// <param name="controllerId">Controller identifier, indica el id del controlador detectado.</param>
        /// <param name="type">Tipo de periferiaro, por ejemplo: teclado, raton, mando, joystick </param>
        private void AssignController(Rewired.Player player, int controllerId, ControllerType type)
        {
            if (player == null)
                return;
            _assigned = true;
            player.controllers.AddController(type, controllerId, false);
        }
        
        /// <summary>
        /// Establece la vibración en el controlador si es backend(que existe un mando conectado)
        /// </summary>
        /// <param name="value"> Es el valor de la vibración a asignar a ambos motores.</param>
        public void setVibration(float value)
        {
            if (iskeyboard)
                return;
            
            foreach (Joystick i in _inputPLayer.controllers.Joysticks)
            {
                if (i.supportsVibration)
                {
                    i.SetVibration(value, value);
                }
            }
        }
        
        /// <summary>
        /// Detiene la vibración del control del jugador.
        /// </summary>
        public void stopVibration()
        {
            foreach (Joystick i in _inputPLayer.controllers.Joysticks)
            {
                i.StopVibration();
            }
        }
        
        /// <summary>
        /// Detecta entradas de tipos de axis sin inerpolación
        /// </summary>
        /// <param name="name">identificado del tipo de entradat</param>
        /// <param name="isInverted">Indica si se necesita invertir las entradas</param>
        /// <returns>El axis actual puede ser pasado a varios entradas de mando o incluso combinacion entre teclado y un mando.</returns>
        public float detectAxisRaw(int name, bool isInverted = false)
        {
            // Every detect call polls for a device switch first, then returns 0 or false when the
            // action ID is not in the current category, even if Rewired reports input for it.
            checkAssigned();
            
            if (!getCategoryActions().Exists(x => x.id == name))
            {
                return 0;
            }

            return isInverted ? (-1) * _inputPLayer.GetAxisRaw(name) : _inputPLayer.GetAxisRaw(name);
        }
        
        /// <summary>
        /// Detecta entradas de tipo axis con interpolación.
        /// </summary>
        /// <param name="name">Identificador de la entrada</param>
        /// <param name="isInverted">Indica si se necesita invertir las entradas.</param>
        /// <returns>Retorna le axis actual menor inerpolado y normalizado.</returns>
        public float detectAxis(int name, bool isInverted = false)
        {
            checkAssigned();
            
            if (!getCategoryActions().Exists(x => x.id == name))
            {
                return 0;
            }

            return isInverted ? (-1) * _inputPLayer.GetAxis(name) : _inputPLayer.GetAxis(name);
        }
        
        /// <summary>
        /// Detecta entradas al presionar un boton
        /// </summary>
        /// <param name="name">Identificador de la entrada.</param>
        /// <param name="callback">Método al que se llamará y se ejecutará al presionar el boton.</param>
        /// <param name="showDebug">En caso de requerir información sobre el estado del boton al presionarlo indicar que se necesita ver en pantalla el </param>
        public void detectButtonDown(int name, Action<string> callback, bool showDebug = false)
        {
            checkAssigned();

            if (_inputPLayer.GetAnyButtonDown() && showDebug)
            {
                Debug.Log("Press: " + _inputPLayer.GetButtonDown(name));
                Debug.Log("Exis: " + getCategoryActions().Exists(x => x.id == name));    
            }

            if (_inputPLayer.GetButtonDown(name) && getCategoryActions().Exists(x => x.id == name))
            {
                callback(_inputPLayer.name);
            }
        }

        public bool detectButtonDown(int name)
        {
            checkAssigned();

            return _inputPLayer.GetButtonDown(name) && getCategoryActions().Exists(x => x.id == name);
        }
        
        /// <summary>
        /// Detecta cuando levantas el boton en especifico. 
        /// </summary>
        /// <param name="name">Identificador de la entrada</param>
        /// <param name="callback">Método al que se llamará y se ejecutará al presionar el boton.</param>
        public void detectButtonUp(int name, Action<string> callback)
        {
            checkAssigned();
            
            if (_inputPLayer.GetButtonUp(name) && getCategoryActions().Exists(x => x.id == name))
            {
                callback(_inputPLayer.name);
            }
        }
        
        public bool detectButtonUp(int name)
        {
            checkAssigned();
            
            return _inputPLayer.GetButtonUp(name) && getCategoryActions().Exists(x => x.id == name);
        }
        
        /// <summary>
        /// Detecta si se presiono un boton en una accion en especifico en la categoria actual.
        /// </summary>
        /// <param name="name">Identificador de la entrada.</param>
        /// <param name="callback">Método al que se llamará y se ejecutará al presionar el boton.</param>
        public void detectButton(int name, Action<string> callback)
        {
            checkAssigned();
            
            if (_inputPLayer.GetButton(name) && getCategoryActions().Exists(x => x.id == name))
            {
                callback(_inputPLayer.name);
            }
        }
    }
}
