/*
 * Lists the joint kinds, with fixed numeric values from 0 to 3.
 */
namespace PhysXManaged
{
  public enum PhysXJointType_e
  {
    Fixed = 0,
    Distance = 1,
    Prismatic = 2,
    Revolute = 3
  }
}
