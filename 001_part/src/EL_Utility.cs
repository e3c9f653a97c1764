/*
 * Eases a float toward a target by a fraction of the remaining gap on each call. A minimum step
 * makes it reach the target exactly.
 */
using UnityEngine;

public class EL_Utility
{
  public
  static
  float
  RateMoveValue( float iCurrent, float iTarget, float iRate, float iMin)
  {
    float	difference;
    difference = iTarget - iCurrent;
    
    if( Mathf.Abs( difference) < iMin)
    {
      return iTarget;
    }
    
    float	power;
    power	= difference * iRate;
    float	absPower;
    absPower = Mathf.Abs( power);
    // For example, with current 8, target 10, rate 0.1 and min 0.5, the step of 0.2 is raised to
    // 0.5, giving 8.5.
    if( absPower > 0.0f && absPower < iMin)
    {
      power = iMin * ( power / absPower);
    }
    return iCurrent + power;
  }
}
