[{"info":[{"players":12,"maxplayers":250}]},{"info":[{"players":101,"maxplayers":250}]},{"info":[{"players":1,"maxplayers":100}]},{"info":[{"players":224,"maxplayers":250}]}]
