/*
 * Hero with no overrides: every effect applies and swaps do nothing.
 */
using UnityEngine;

public class HeartEaterHero : Hero
{
  public HeartEaterHero()
  {
    
  }
}
