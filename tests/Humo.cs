using Xunit;
public class Humo { [Fact] public void Corre() { Assert.True(true); } }
