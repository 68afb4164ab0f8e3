/*
 * Plain data holder pairing a Guid Id with a long Ptr.
 */
using System;

namespace Albeno.Pos.Hosts
  {
  class Session
    {
    public Guid Id;
    public long Ptr;
    }
  }
