/*
 * Event argument carrying one optional untyped payload, null by default.
 */
using System;

public class GenericEventArgs : EventArgs {
    
    public object Object;

    public GenericEventArgs(object obj = null) {
        this.Object = obj;
    }

}
