// The pages' data access: AccessDB hands out a DBManager that runs commands on MariaDB through
// MySqlConnector, with the connection string "ConnectionString" of Web.config.
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

public class AccessDB
{
    public DBManager dbManager = new DBManager();
}

public class DBManager
{
    private MySqlConnection connection;
    public MySqlParameter[] Parameters;

    public void Open()
    {
        connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
        connection.Open();
    }

    public void CreateParameters(int count)
    {
        Parameters = new MySqlParameter[count];
    }

    // direction is "Input" or "Output"; output values are read back through Parameters after the call.
    public void AddParameters(int index, string name, object value, string direction, int size)
    {
        Parameters[index] = new MySqlParameter(name, value);
        Parameters[index].Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), direction);
        Parameters[index].Size = size;
    }

    // Callers open and never close, so each call closes the connection that Open() opened.
    public DataSet ExecuteDataSet(CommandType commandType, string commandText)
    {
        DataSet ds = new DataSet();
        using (connection)
        {
            new MySqlDataAdapter(CreateCommand(commandType, commandText)).Fill(ds);
        }
        return ds;
    }

    public int ExecuteNonQuery(CommandType commandType, string commandText)
    {
        using (connection)
        {
            return CreateCommand(commandType, commandText).ExecuteNonQuery();
        }
    }

    private MySqlCommand CreateCommand(CommandType commandType, string commandText)
    {
        MySqlCommand command = new MySqlCommand(commandText, connection);
        command.CommandType = commandType;
        command.Parameters.AddRange(Parameters);
        return command;
    }
}
