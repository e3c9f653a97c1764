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
    float	temp;
    temp = iTarget - iCurrent;
    
    if( Mathf.Abs( temp) < iMin)
    {
      return iTarget;
    }
    
    float	power;
    power	= temp * iRate;
    float	temp2;
    temp2 = Mathf.Abs( power);
    // For example, with current 8, target 10, rate 0.1 and min 0.5, the step of 0.2 is raised to
    // 0.5, giving 8.5.
    if( temp2 > 0.0f && temp2 < iMin)
    {
      power = iMin * ( power / temp2);
    }
    return iCurrent + power;
  }
}
