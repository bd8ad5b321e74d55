public class Peaje
{
    public int IdPeaje;
    public string Nombre;
    /// <summary>
    /// One value per cost column (0..2).
    /// </summary>
    public int[] Valor;
    public LatLng Coordinate;
    public bool IsTag;

    public Peaje(string nombre, int[] valor, LatLng coordinate, bool isTag)
    {
        this.Nombre = nombre;
        this.Valor = valor;
        this.Coordinate = coordinate;
        this.IsTag = isTag;
    }
}

public class Tag
{
    public string Nombre;
    public LatLng Coordinate;
    public double Kilometros;
    public int TipoTag;
}

public class PeajeDetalle
{
    public int IdPeaje;
    /// <summary>
    /// One-based vehicle type.
    /// </summary>
    public int TipoVehiculo;
    public int[] Valor;
}

public class TagDetalle
{
    /// <summary>
    /// Tag category, 1 to 3.
    /// </summary>
    public int Categoria;
    public int TipoTag;
    /// <summary>
    /// Rate per kilometre for each of the three cost columns.
    /// </summary>
    public double[] Costo;
}
