/*
 * Declares a class whose only member is a private static instance field.
 */
using UnityEngine;


public class CityPlanner
{
    private static CityPlanner instance;
}
