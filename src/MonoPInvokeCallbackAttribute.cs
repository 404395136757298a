/*
 * Defines an attribute whose constructor takes a Type and keeps nothing, so it only marks what it
 * is applied to.
 */
using System;
using UnityEngine;


public sealed class MonoPInvokeCallbackAttribute : Attribute
{

    public MonoPInvokeCallbackAttribute(Type type) { }
}
