<html><body>
<table>
<tr><th>Pronostics du jour</th></tr>
<tr><td><img src="http://www.coteur.com/images/sport/xicone_football.png"/></td><td>Ligue 1</td><td> <a href="prono/lyon-nice.php">Lyon vs Nice</a></td><td>Coteur</td><td>Victoire de Lyon</td><td><a title="Cliquez pour plus de détails">1.85</a></td></tr><tr><td>20/12/2030 21:00</td></tr>
<tr><td><img src="http://www.coteur.com/images/sport/xicone_football.png"/></td><td>Premier League</td><td> <a href="prono/chelsea-arsenal.php">Chelsea vs Arsenal</a></td><td>Coteur</td><td>Les deux équipes marquent</td><td><a title="Cliquez pour plus de détails">1.70</a></td></tr><tr><td>21/12/2030 18:30</td></tr>
<tr><td><img src="http://www.coteur.com/images/sport/xicone_tennis.png"/></td><td>ATP</td><td> <a href="prono/nadal-federer.php">Nadal vs Federer</a></td><td>Coteur</td><td>Victoire de Nadal</td><td><a title="Cliquez pour plus de détails">1.60</a></td></tr><tr><td>22/12/2030 14:00</td></tr>
<tr><td><img src="http://www.coteur.com/images/sport/xicone_tennis.png"/></td><td>ATP</td><td> <a href="prono/tournoi-paris.php">Tournoi de Paris</a></td><td>Coteur</td><td>Vainqueur final : Nadal</td><td><a title="Cliquez pour plus de détails">3.50</a></td></tr><tr><td>23/12/2030 14:00</td></tr>
</table>
</body></html>
