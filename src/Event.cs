/*
 * Groups a named list of elements with complete and log flags. ResetEvent must run before
 * AddElement, because it creates the list and finds the GameController by tag. AddElement appends
 * an element of the requested type, picking the controller element of that type whose name sorts
 * first, and clears all ten of its slots in each array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Event {

    public GameController game;

    //Basic
    public string eventName;
    public bool complete;
	public bool log;

    //Custom
    public List<Element> elements;

    public void ResetEvent() {
        eventName = "New Event";
		this.complete = false;
        this.log = true;
        elements = new List<Element>();
        game = GameObject.FindGameObjectsWithTag ("GameController") [0].GetComponent<GameController> ();
	}
		
	public void AddElement(string type) {
        elements.Add(new Element());
        int e = elements.Count - 1;

        int id = -1;
        // The search starts from "zzz" and keeps the name that sorts first under CompareTo. If no
        // element of the requested type exists, id stays -1 and the name stays "zzz".
        string n = "zzz";
        for (int i = 0; i < game.elementName.Length; i++)
        {
            if (game.elementType[i] == type && game.elementName[i].CompareTo(n) < 0)
            {
                id = i;
                n = game.elementName[i];
            }
        }

        elements[e].game = game;
        elements[e].elementID = id;
        elements[e].elementName = n;
        elements[e].type = type;

        for (int i = 0; i < 10; i++)
        {
            elements[e].vInt[i] = 0;
            elements[e].vFloat[i] = 0;
            elements[e].vString[i] = string.Empty;
            elements[e].vVector2[i] = Vector2.zero;
            elements[e].vBool[i] = false;
        }
    }

    public void RemoveElement(int e)
    {
        elements.Remove(elements[e]);
    }
}
