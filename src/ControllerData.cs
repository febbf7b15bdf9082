/*
 * Serializable records that tie a controller's name and guid to a style, and give an input action
 * one sprite per controller style.
 */
using UnityEngine;
using System;

[Serializable]
public class ControllerData {
    public string controllerName;
    public string guid;
    public ControllerStyle controllerStyle;
}

[Serializable]
public class ControllerIcon {
    public InputAction action;
    public ControllerSprite[] sprites;
}

[Serializable]
public class ControllerSprite {
    public ControllerStyle controllerStyle;
    public Sprite sprite;
}
