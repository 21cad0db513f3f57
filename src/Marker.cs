/*
 * Declares a class with no fields, no methods and an empty constructor.
 */
using kairo.unity.ui;
using kairo.unity.util;

class Marker {
    public Marker() {
    }
}
