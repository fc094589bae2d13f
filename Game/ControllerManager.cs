/*
 * Keeps the character controller components of one game object and lets at most one of them be
 * enabled at a time. Start must run first: it indexes every AbstractCharacterController on the
 * object by its concrete type and disables them all. SetNextController then disables the active
 * one and enables the requested one, while the lookup methods query the same index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ControllerManager
{
    private AbstractCharacterController activeController;
    private GameObject gameObject;
    private Dictionary<Type, AbstractCharacterController> availableControllers = new Dictionary<Type, AbstractCharacterController>();

    public ControllerManager(GameObject go)
    {
        this.gameObject = go;
    }

    public void Start()
    {
        AbstractCharacterController[] controllers = this.gameObject.GetComponents<AbstractCharacterController>();
		
        foreach (AbstractCharacterController controller in controllers) {
            // If two components share a type, the later one overwrites the earlier entry.
            this.availableControllers[controller.GetType()] = controller;
            controller.enabled = false;
        }
    }

	public bool SetNextController<TController>() where TController : AbstractCharacterController
    {
        return this.SetNextController(typeof(TController));
    }

    public bool SetNextController(Type typeOfController)
    {
        // A null type means no controller should run: the active one is disabled and the call
        // still reports success.
        if (typeOfController == null)
        {
            if (this.activeController != null)
            {
                this.activeController.enabled = false;
            }
            this.activeController = null;
            return true;
        }

		
        // Don't do anything if we're already using this controller
        if (this.activeController != null && typeOfController == this.activeController.GetType()) {
            // Asking for the active type leaves it enabled and running, and nothing is reset.
            return true;
        }

		
		
        // Verify that the controller is available
        if (!availableControllers.ContainsKey(typeOfController))
        {
            // Returns false and leaves the current controller active.
            Debug.LogWarning("[Character][Controller] " + typeOfController + " is not an available controller for the character! Did you forget to add the script to the character game object?");
            return false;
        }

        AbstractCharacterController nextController = this.availableControllers[typeOfController];
        // Disabling the old controller before enabling the new one keeps only one of them enabled.
        if (this.activeController != null)
        {
            this.activeController.enabled = false;
        }
        this.activeController = nextController;
        this.activeController.enabled = true;

        return true;
    }

    public Type GetCurrentControllerType()
    {
        return this.activeController != null ? this.activeController.GetType() : null;
    }

    public AbstractCharacterController GetCurrentController()
    {
        return this.activeController;
    }

    public bool HasController<TController>() where TController : AbstractCharacterController
    {
        return this.HasController(typeof(TController));
    }

    public bool HasController(Type typeOfController)
    {
        // The key is the exact runtime type, so asking for a base class finds nothing unless a
        // component of exactly that class was registered.
        return this.availableControllers.ContainsKey(typeOfController);
    }

    public TController GetController<TController>() where TController : AbstractCharacterController
    {
        return this.GetController(typeof(TController)) as TController;
    }

    public AbstractCharacterController GetController(Type typeOfController)
    {
        if (this.availableControllers.ContainsKey(typeOfController))
        {
            return this.availableControllers[typeOfController];
        }
        else
        {
            return null;
        }
    }
}
