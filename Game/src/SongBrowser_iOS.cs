/*
 * Declares an empty component with no fields or methods of its own.
 */
using UnityEngine;
using System.IO;
using TagLib;
using File = System.IO.File;

public class SongBrowser_iOS : MonoBehaviour
{
}
