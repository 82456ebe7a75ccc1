/*
 * Holds an int index, a SizeValue fill and six Point2D positions together as one value.
 */
using System;
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct ResourceBundle
{
    public int Index;

    public SizeValue Fill;

    public Point2D Left;

    public Point2D Right;

    public Point2D Bottom;

    public Point2D Top;

    public Point2D Center;

    public Point2D Origin;
}
