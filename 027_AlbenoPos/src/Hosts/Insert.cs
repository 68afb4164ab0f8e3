/*
 * Plain data record pairing an id and a name with an Fkst214 value.
 */
namespace Albeno.Pos.Hosts
{
  internal class Insert
  {
    public int Fkst214;
    public int Id;
    public string Name;
    public Insert(int id, string name, int fkst214)
    {
      this.Fkst214 = fkst214;
      this.Id = id;
      this.Name = name;
    }


  }
}
