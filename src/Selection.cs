/*
 * Layer base for selectable choices: holds width, height and padding, with empty virtual hooks
 * that subclasses override when a selection starts and ends.
 */
using UnityEngine;
using System;

namespace ScenarioEngine
{
    public class Selection : Layer
    {
        public float width;
        public float height;
        public Vector2 padding;

        public virtual void OnStartSelection(Layer parent,
            string text, Color color, Action callback,
            int maxSelection, int index)
        { }

        public virtual void OnEndSelection()
        { }
    }
}
