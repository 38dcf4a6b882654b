/*
 * Declares an empty class with no fields or methods.
 */
using Prinelix.Infrastructure;
using EasPlatformService;
using UnityEngine;

public class GdkBadWordsUtility
{

}
